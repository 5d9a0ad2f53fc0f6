using A;

namespace ObveRex.DAOs
{
    /// <summary>
    /// Login details; ToString masks the password so the object can be logged.
    /// </summary>
    class LoginInfo
    {

        public string UserName
        {
            get;
            set;
        }

        public string PassWord
        {
            get;
            set;
        }

        public bool Validated
        {
            get;
            set;
        }



        public override string ToString()
        {
            return string.Format("UName: '{0}', password: '{1}', validated: {2}.", UserName, PasswordMasker.Obfuscate(PassWord, true), Validated);
        }
    }
}
