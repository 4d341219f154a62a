/*
 * Counts failed logon attempts per client and username in memory, and reports a lockout after
 * three failures within an hour. All access goes through one lock. Every lookup lowercases both
 * keys and creates a record on first use, so even asking about an unknown pair adds an entry.
 * Cleanup drops records untouched for an hour, then drops empty client maps, and stamps
 * LastCleanupUTC so callers can tell when it last ran.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZentaDex.Core.Users
{
    internal static class InvalidLoginManager
    {
        //
        // Properties
        //

        public static DateTime LastCleanupUTC
        {
            get { lock (lockObject) return lastCleanupUTC; }
            set { lock (lockObject) lastCleanupUTC = value; }
        }

        //
        // Fields
        //

        private static readonly object lockObject = new object();
        /// <summary>
        /// The outer key is the lowercased client ID and the inner key is the lowercased username.
        /// </summary>
        private static Dictionary<string, Dictionary<string, InvalidLoginInfo>> loginInfoByClientId = new Dictionary<string, Dictionary<string, InvalidLoginInfo>>();
        /// <summary>
        /// Starts at the moment the type is initialised, not at the first cleanup.
        /// </summary>
        private static DateTime lastCleanupUTC = DateTime.UtcNow;

        //
        // Inner Classes
        //

        private class InvalidLoginInfo
        {
            public string Username { get; set; } = "";
            public int FailedLoginAttempts { get; set; }
            /// <summary>
            /// MinValue makes LockoutExpired true for a record that has no failure yet.
            /// </summary>
            public DateTime LastFailedLoginAttemptUTC { get; set; } = DateTime.MinValue;
            /// <summary>
            /// A record that is only created, for example by IsLockedOut, and never reset or
            /// incremented keeps MaxValue. Now minus MaxValue is negative, so such a record never
            /// counts as expired.
            /// </summary>
            public DateTime LastUpdatedUTC { get; set; } = DateTime.MaxValue;
            /// <summary>
            /// A pair is locked at 3 or more failures while the last failure is under an hour old.
            /// For example, a third failure at time T locks the pair until T plus one hour.
            /// </summary>
            public bool LockedOut => !LockoutExpired && !(FailedLoginAttempts < 3);
            public void Reset()
            {
                FailedLoginAttempts = 0;
                LastFailedLoginAttemptUTC = DateTime.MinValue;
                LastUpdatedUTC = DateTime.UtcNow;
            }
            /// <summary>
            /// While locked, the count and failure time stay frozen, so further attempts do not
            /// extend the lockout; only LastUpdatedUTC moves, which keeps the record out of
            /// Cleanup. Once the last failure is an hour old, the count restarts at zero before
            /// this failure is added.
            /// </summary>
            public void Increment()
            {
                if (!LockedOut)
                {
                    if (LockoutExpired)
                        Reset();

                    FailedLoginAttempts++;
                    LastFailedLoginAttemptUTC = DateTime.UtcNow;
                }

                LastUpdatedUTC = DateTime.UtcNow;
            }
            public bool RecordExpired => (DateTime.UtcNow - LastUpdatedUTC).TotalHours >= 1.0;

            private bool LockoutExpired => (DateTime.UtcNow - LastFailedLoginAttemptUTC).TotalHours >= 1.0;
        }

        //
        // Static Methods
        //

        public static void ResetAll()
        {
            lock (lockObject)
            {
                loginInfoByClientId = new Dictionary<string, Dictionary<string, InvalidLoginInfo>>();
            }
        }

        public static void ResetFailedLoginAttempts(string username, string clientId)
        {
            lock (lockObject)
            {
                GetInvalidLoginInfo(username, clientId).Reset();
            }
        }

        public static void IncrementFailedLoginAttempts(string username, string clientId)
        {
            lock (lockObject)
            {
                GetInvalidLoginInfo(username, clientId).Increment();
            }
        }

        public static bool IsLockedOut(string username, string clientId)
        {
            lock (lockObject)
            {
                return GetInvalidLoginInfo(username, clientId).LockedOut;
            }
        }

        public static void Cleanup()
        {
            lock (lockObject)
            {
                // The keys are copied with ToList because removing entries while enumerating a
                // Dictionary's live key collection throws.
                foreach (string clientId in loginInfoByClientId.Keys.ToList())
                {
                    foreach (string username in loginInfoByClientId[clientId].Keys.ToList())
                    {
                        if (loginInfoByClientId[clientId][username].RecordExpired)
                        {
                            loginInfoByClientId[clientId].Remove(username);
                        }
                    }

                    if (loginInfoByClientId[clientId].Count == 0)
                    {
                        loginInfoByClientId.Remove(clientId);
                    }
                }

                // Setting through the property takes the same lock again, which Monitor allows on
                // the thread that already holds it.
                LastCleanupUTC = DateTime.UtcNow;
            }
        }

        private static InvalidLoginInfo GetInvalidLoginInfo(string username, string clientId)
        {
            // Lowercasing makes both keys case-insensitive. A null username or clientId throws
            // here.
            username = username.ToLower();
            clientId = clientId.ToLower();

            if (!loginInfoByClientId.ContainsKey(clientId))
            {
                loginInfoByClientId[clientId] = new Dictionary<string, InvalidLoginInfo>();
            }

            Dictionary<string, InvalidLoginInfo> loginInfoByUserName = loginInfoByClientId[clientId];

            if (!loginInfoByUserName.ContainsKey(username))
            {
                loginInfoByUserName[username] = new InvalidLoginInfo() { Username = username };
            }

            return loginInfoByUserName[username];
        }
    }
}
