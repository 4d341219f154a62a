/*
 * Passes directory logons and directory settings to a separate service over the network. The
 * service's location comes from the registry. The constructor loads the enabled flag, address,
 * port and timeout once. Authenticate and SetSettings each build a Request, send it with
 * NetworkUtil.SendRequest and read the Parser reply, where a Result of 'OK' means success. Any
 * exception during the exchange is logged and becomes a false return.
 */
using ATLPARSERLib;
using ATLREQUESTLib;
using Serilog;
using System;

using ZentaDex.Core.Utils;
using REGISTRY = ZentaDex.Core.Utils.RegistryUtil;

using Vigil.PInvoke;
using System.ServiceProcess;

namespace ZentaDex.Core.Users
{
    internal class ActiveDirectory
    {
        //
        // Properties
        //

        public bool Enabled { get; private set; }

        //
        // Fields
        //

        private readonly string serviceIP;
        private readonly int servicePort;
        private readonly int commandTimeoutSeconds;

        //
        // Constructors
        //

        public ActiveDirectory()
        {
            // All four values are read only here, with the last argument of each call as its
            // default. A registry change therefore takes effect only in a new instance.
            Enabled = REGISTRY.ReadBoolValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\ActiveDirectory", "Enabled", false);
            serviceIP = REGISTRY.ReadStringValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\ActiveDirectory", "ServiceIP", "127.0.0.1");
            servicePort = REGISTRY.ReadIntValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\ActiveDirectory", "ServicePort", 11801);
            commandTimeoutSeconds = REGISTRY.ReadIntValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\ActiveDirectory", "CommandTimeoutSeconds", 30);
        }

        //
        // Instance Methods
        //

        public bool Authenticate(string username, string password, out string vigilPassword, out string errorMessage)
        {
            // The result starts false, so a thrown send, a missing Result or any Result other than
            // 'OK' all report failure.
            bool isAuthenticated = false;
            vigilPassword = "";
            errorMessage = "";

            //
            // Create LDAP Authenticate service request
            //

            Request getVigilPasswordRequest = new Request()
            {
                ServerCommand = eCommand.AuthenticateADUser,
            };
            // The typed credentials go to the service as request parameters, and the service
            // decides. On success, its VigilPassword field is handed back for the caller to use in
            // place of the typed password.
            getVigilPasswordRequest.AddParam("Username", username);
            getVigilPasswordRequest.AddParam("Password", password);

            //
            // Send service request and process service response
            //

            try
            {
                // The timeout is stored in seconds, but SendRequest takes milliseconds, so the
                // default of 30 becomes 30000.
                Parser cliResponse = NetworkUtil.SendRequest(getVigilPasswordRequest, serviceIP, servicePort, (commandTimeoutSeconds * 1000));
                // The Error text is copied out even when Result is OK. It stays empty when the
                // reply has no Error field.
                errorMessage = cliResponse.Field("Error", "");

                if (cliResponse.Field("Result", "") == "OK")
                {
                    vigilPassword = cliResponse.Field("VigilPassword", "");
                    isAuthenticated = true;
                }
            }
            catch (Exception ex) { Log.Error(ex.ToString()); }

            return isAuthenticated;
        }

        /// <summary>
        /// Sends the complete settings set in one request and returns true only when the service
        /// answers 'OK'. Booleans and the interval are sent as text, so true goes as 'True' and 60
        /// as '60'.
        /// </summary>
        public bool SetSettings(ActiveDirectorySettings settings)
        {
            bool isSet = false;

            //
            // Create set settings request
            //

            Request setSettingsRequest = new Request()
            {
                ServerCommand = eCommand.AuthenticateADUser,
            };
            setSettingsRequest.AddParam("Operation", "SetSettings");
            setSettingsRequest.AddParam("Enabled", settings.Enabled.ToString());
            setSettingsRequest.AddParam("Domain", settings.Domain);
            setSettingsRequest.AddParam("UseSSL", settings.UseSSL.ToString());
            setSettingsRequest.AddParam("Username", settings.Username);
            setSettingsRequest.AddParam("Password", settings.Password);
            setSettingsRequest.AddParam("UseVCMProxy", settings.UseVCMProxy.ToString());
            setSettingsRequest.AddParam("VCMServerAddress", settings.VCMServerAddress);
            setSettingsRequest.AddParam("RefreshIntervalSeconds", settings.RefreshIntervalSeconds.ToString());

            // Each mapping adds a VigilGroup parameter immediately followed by its DN, so the
            // receiver must pair them by order. An empty dictionary adds none.
            foreach (string vigilGroup in settings.VigilGroupToDN.Keys)
            {
                setSettingsRequest.AddParam("VigilGroup", vigilGroup);
                setSettingsRequest.AddParam("DN", settings.VigilGroupToDN[vigilGroup]);
            }

            //
            // Send service request and process service response
            //

            try
            {
                // Unlike in Authenticate, the reply's Error field is not read here.
                Parser cliResponse = NetworkUtil.SendRequest(setSettingsRequest, serviceIP, servicePort, (commandTimeoutSeconds * 1000));
                isSet = cliResponse.Field("Result", "") == "OK";
            }
            catch (Exception ex) { Log.Error(ex.ToString()); }

            return isSet;
        }
    }
}
