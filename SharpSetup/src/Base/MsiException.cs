using System;

namespace SharpSetup.Base
{
    public class MsiException : Exception
    {
        /// <param name="errorCode">Windows Installer error code; 1602 is a cancel by the user.</param>
        public MsiException(int errorCode)
            : base(errorCode == 1602 ? "The installation was cancelled by the user." : "The installation failed with error code " + errorCode + ".")
        {
        }

        public MsiException(string message)
            : base(message)
        {
        }
    }
}
