using System;

namespace UserExceptions
{
    public class UserExceptions : Exception
    {
        public string exSource;
        public string exErrorMessage;
        public int exSeverity;

        //Default constructor that allows no parameters
        public UserExceptions()
        {
        }


        /*This constructor enables the use of its member variables. Useful for when the caller needs to pass info into the thrown
         * exception. Severity allows the caller to choose, with an integer, the seriousness of the exception. This allows for flexibility
         */
        public UserExceptions(String strSource, String strMsg, int iSeverity )
        {
            exSource = strSource;
            exErrorMessage = strMsg;
            exSeverity = iSeverity;
             
        }
        /// <summary>
        /// Lowercase name, so this does not override ToString and runs only when called directly.
        /// </summary>
        public String toString()
        {
            // Gives e.g. "Login, Bad password, 2"; a null source or message joins as empty text.
            return exSource + ", " + exErrorMessage + ", " +  exSeverity;
        }
    }

}
