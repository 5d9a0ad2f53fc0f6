/*
 * Settings held as plain settable properties with no validation: a Net2 address, port, operator id
 * and password, plus mail settings (whether to use mail, the provider, the SMTP host and port, the
 * sender and the recipient).
 */
using System;

namespace ObveRex.DAOs
{
    class PipeParamsContainer
    {
        public String Net2Address
        {
            get;
            set;
        }

        public int Net2Port
        {
            get;
            set;
        }

        public int Net2OperatorId
        {
            get;
            set;
        }

        public string Net2Password
        {
            get;
            set;
        }

        public bool UseMail
        {
            get;
            set;
        }

        public string MailProvider
        {
            get;
            set;
        }

        public string SmtpHost
        {
            get;
            set;
        }

        public int SmtpPort
        {
            get;
            set;
        }

        public string SendMailFrom
        {
            get;
            set;
        }

        public string SendMailTo
        {
            get;
            set;
        }
    }
}
