using System;
using System.Collections.Generic;
using Business.DataAccess;
using Entity;
using Business.DataAccess.Interfaces;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace Business
{
    /// <summary>
    /// The list holds at most one entry, and it describes the current user.
    /// </summary>
    public class PasswordBusiness : Business<List<PasswordInfo>, IPasswordData>
    {
        /// <summary>
        /// Constrói a camada de Negócio e inicia a Camada de Dados
        /// </summary>
        public PasswordBusiness()
        {
            this.bk = new PasswordData();
        }
        public PasswordBusiness(IPasswordData data)
            : base(data)
        {
        }

        #region [SystemInfo]
        /// <summary>
        /// Retorna as informações de senha do usuário atual para uso na camada de apresentação
        /// </summary>      
        /// <returns>Informações de senha do usuário</returns>
        public override List<PasswordInfo> GetInformation()
        {
            List<PasswordInfo> listReturn = new List<PasswordInfo>();
            try
            {
                // Both screen-saver flags are read before the logon test. Because the entry is
                // added last, a ManagementException leaves the list empty.
                bool askForPasswordAfterResume = bk.GetScreenSaverActiveSecure();
                bool isScreenSaverActive = bk.GetScreenSaverActive();
                bool isPasswordRequired = PasswordRequired;

                PasswordInfo passwordInfo = new PasswordInfo();
                // Keeps the text after the first backslash of the account name. With no backslash,
                // IndexOf gives -1 and the whole name is kept.
                passwordInfo.FullName = WindowsIdentity.GetCurrent().Name.Substring(WindowsIdentity.GetCurrent().Name.IndexOf(@"\") + 1);
                passwordInfo.PasswordRequired = isPasswordRequired.ToString();
                passwordInfo.ActiveResumeLogon = askForPasswordAfterResume.ToString();
                passwordInfo.ActiveResumeScreen = isScreenSaverActive.ToString();

                listReturn.Add(passwordInfo);
            }
            catch (ManagementException)
            {
            }
            // The list is empty when a ManagementException was caught; other exceptions propagate
            // to the caller.
            return listReturn;
        }

        private static bool PasswordRequired
        {
            get
            {
                IntPtr tokenHandel;
                bool returnValue;
                // Tries to log on as the current user with an empty password. Success means the
                // account has no password.
                returnValue = PasswordData.LogonUser(WindowsIdentity.GetCurrent().Name.Substring(WindowsIdentity.GetCurrent().Name.IndexOf(@"\") + 1), null, "", 2, 0, out tokenHandel);
                // Must be read right after LogonUser, before any other call can overwrite the last
                // error.
                int error = Marshal.GetLastWin32Error();

                //Close the token handle 
                if (tokenHandel != IntPtr.Zero)
                    PasswordData.CloseHandle(tokenHandel);

                //the account has no password 
                if (returnValue)
                    return false;
                //there is an error att 1327 
                if (error == 1327)
                    return false;
                //the account has a password 
                return true;
            }
        }

        #endregion
    }
}
