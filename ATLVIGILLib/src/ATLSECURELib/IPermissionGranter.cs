/*
 * Contract for granting a registry key handle and for reporting whether initialization succeeded.
 */
using System;
using Microsoft.Win32;

namespace ATLSECURELib
{

    public interface IPermissionGranter
    {

        bool GrantKey(IntPtr HKey);

        bool InitializeSuccess
        {
            get;
        }
    }

}
