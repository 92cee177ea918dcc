using System;
using System.Net.Mail;
using System.Net;
using System.Text.RegularExpressions;
using log4net;
using Obridor.Shared.Config;

namespace Obridor.Shared.Core
{
    /// <summary>
    /// Sends notification emails using the configured mail server.
    /// </summary>
    public class EmailUtils
    {
        private static readonly ILog logger = LogManager.GetLogger("Obridor.Shared.Core");

        // Mail server setting
        private string _sBody;
        private string _sTo;
        private string _sFrom;
        private string _sSMTP;
        private string _sPort;
        private bool _bEnableSSL;
        private string _sUsername;
        private string _sPassword;           
        /// <summary>
        /// This starts with the configured subject. A subject passed to a send call replaces it for
        /// every later send on this instance.
        /// </summary>
        private string _sEmailSubject;
        private string _sAttachment;
        private string _sCc;

        /// <summary>
        /// The text displayed in the email as the address that the email got send from.
        /// </summary>
        public string From { 
            get 
            {
                return _sFrom;
            }
            set{
                _sFrom = value;
                }
        }
        /// <summary>
        /// Domain name or IP address of the SMTP server to use for sending the email
        /// </summary>
        public string SMTP
        {
            get
            {
                return _sSMTP;
            }
            set
            {
                _sSMTP = value;
            }
        }
        /// <summary>
        /// TCP Port the SMTP server is using, typically 25 or 587
        /// </summary>
        public string Port
        {
            get
            {
                return _sPort;
            }
            set
            {
                _sPort = value;
            }
        }
        /// <summary>
        /// Smtp server login username
        /// </summary>
        public string Username
        {
            get
            {
                return _sUsername;
            }
            set
            {
                _sUsername = value;
            }
        }
        /// <summary>
        /// Login password for SMTP server user specified in Username property
        /// </summary>
        public string Password
        {
            get
            {
                return _sPassword;
            }
            set
            {
                _sPassword = value;
            }
        }
        /// <summary>
        /// Enables or disables use of SSL / TSL.
        /// </summary>
        public bool EnableSSL
        {
            get
            {
                return _bEnableSSL;
            }
            set
            {
                _bEnableSSL = value;
            }
        }


        /// <summary>
        /// Constructor of the EmailUtils class
        /// </summary>
        public EmailUtils()
        {
            // Settings are read on construction, and a configuration failure is rethrown from
            // here.
            logger.Info("Create EmailUtils object");
            //Loads all configuration settings
            loadSettings();
        }

        /// <summary>
        /// SendNotification Overloaded function
        /// Send notifcations to users
        /// </summary>
        /// <param name="emailTo">The email address of where the email will be sent</param>
        /// <param name="content">Content of the Email</param>
        /// <returns></returns>
        public bool SendNotification(string emailTo, string content)
        {
            // The attachment is "" rather than null because sendEmail reads its Length.
            return sendNotificationInternal(emailTo, String.Empty, content, String.Empty, "");
        }

        /// <summary>
        /// SendNotification Overloaded function
        /// Send notifcations to administrators
        /// </summary>
        /// <param name="emailTo">“To” email of Administrator who receives email</param>
        /// <param name="content">Content of the email</param>
        /// <param name="cc">“Cc” email of Administrator who receives email</param>
        /// <returns></returns>
        public bool SendNotification(string emailTo, string content, string cc)
        {
            return sendNotificationInternal(emailTo, String.Empty, content, cc, "");
        }

        /// <summary>
        /// SendNotificationSubject Overloaded function
        /// Send notifcations to administrators
        /// </summary>
        /// <param name="emailTo">“To” email of Administrator who receives email</param>
        /// <param name="subject">Email subject</param>
        /// <param name="content">Content of the email</param>
        /// <param name="cc">“Cc” email of Administrator who receives email</param>
        /// <returns></returns> 
        public bool SendNotificationSubject(string emailTo, string subject, string content, string cc)
        {
            return sendNotificationInternal(emailTo, subject, content, cc, "");
        }

        /// <summary>
        /// SendNotificationSubject Overloaded function
        /// Send notifcations to users
        /// </summary>
        /// <param name="emailTo">The email address of where the email will be sent</param>
        /// <param name="subject">Email subject</param>
        /// <param name="content">Content of the Email</param>
        /// <returns></returns> 
        public bool SendNotificationSubject(string emailTo, string subject, string content)
        {
            return sendNotificationInternal(emailTo, subject, content, String.Empty, "");
        }

        /// <summary>
        /// SendNotificationSubject Overloaded function
        /// Send notifcations to users
        /// </summary>
        /// <param name="emailTo">The email address of where the email will be sent</param>
        /// <param name="subject">Email subject</param>
        /// <param name="content">Content of the Email</param>
        /// <param name="attachment">This is the attachment that will be sent</param>
        /// <returns></returns> 
        public bool SendNotificationWithAttachment(string emailTo, string subject, string content, string attachment)
        {
            return sendNotificationInternal(emailTo, subject, content, String.Empty, attachment);
        }

        /// <summary>
        /// Check if there is an email address associated with the task entry
        /// </summary>
        /// <param name="sEmailAddress">Email address of person to validate</param>
        /// <returns>Boolean is a valid email address.</returns>
        public bool IsEmailAddressValid(string sEmailAddress)
        {
            Regex reEmailAddress;
            reEmailAddress = new Regex(@"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");
            return reEmailAddress.IsMatch(sEmailAddress);
        }

        /// <summary>
        /// Private class that does sending the message
        /// </summary>
        /// <param name="emailTo">The email address of the recipient</param>
        /// <param name="subject">Email subject</param>
        /// <param name="content">Content of the email</param>
        /// <param name="cc">A carbon copy of the email</param>
        /// <param name="attachment">Attachment that will be sent with the email</param>
        /// <returns></returns>
        private bool sendNotificationInternal(string emailTo, string subject, string content, string cc, string attachment)	
        {
            bool bRet = false;
                
            _sTo = emailTo;
            _sBody = content;
            _sCc = cc;
            _sAttachment = attachment;

            //Read subject if we have some
            if (subject.Length > 0)
            {
                _sEmailSubject = subject;
            }

            //Send email 
            if (sendEmail())
            {
                bRet = true;
                logger.Info("Notification sent to the user");
            }
            else
            {
                logger.Info("Error when trying to send email");
            }
                
            return bRet;
        }

        /// <summary>
        /// Send the email address that was passed to the function
        /// </summary>
        /// <returns>The result (boolean) of sending the email</returns>
        private bool sendEmail()
        {
            bool bRet = true;
            MailMessage mail = null;
            SmtpClient smtp = null;

            try
            {
                logger.Info("Send notification to: " + _sTo);
                mail = new MailMessage();

                mail.To.Add(_sTo);
                mail.From = new MailAddress(_sFrom);
                mail.Subject = _sEmailSubject;
                mail.Body = _sBody;
                
                // Only an empty string skips the CC, so a null cc would reach CC.Add and throw
                // into the catch below.
                if (_sCc != String.Empty)
                    mail.CC.Add(_sCc);

                smtp = new SmtpClient(_sSMTP);
                if (_bEnableSSL)
                {
                    smtp.EnableSsl = true;
                }
                int port;
                // A port that is missing, not numeric, or not positive leaves SmtpClient's default
                // port in place.
                if (int.TryParse(_sPort, out port) && port > 0)
                {
                    smtp.Port = port;
                }

                // Credentials are set only when both the user name and the password are present.
                // Otherwise the client's default credentials apply.
                if (!String.IsNullOrEmpty(_sUsername) && !String.IsNullOrEmpty(_sPassword))
                {
                    NetworkCredential basicAuthenticationInfo = new NetworkCredential(_sUsername, _sPassword);
                    smtp.Credentials = basicAuthenticationInfo;
                }
                // The body is always sent as HTML, so plain text line breaks are not kept.
                mail.IsBodyHtml = true;

                if (_sAttachment.Length > 0)
                { 
                    //Add attachment if we have one
                    Attachment emailAttachment = new Attachment(_sAttachment);                    
                    mail.Attachments.Add(emailAttachment);
                }

                    //Send email
                smtp.Send(mail);
                logger.Info("Notification successfully sent");
            }
            catch (Exception ex)
            {
                bRet = false;
                logger.Error("An error occurred when trying to sending notification email to: " + _sTo, ex);
            }
            finally
            {
                if (mail != null)
                    mail.Dispose();
                if (smtp != null)
                    smtp.Dispose();
            }

            return bRet;
        }

     
        /// <summary>
        /// Load all the necassary setting for this class
        /// </summary>
        /// 
        private void loadSettings()
        {
            try
            {
                logger.Info("Load settings for notification library from application configuration");

                //Read all the configurations for the Notification class
                _sFrom = App.Config.Workflow.Email.From;
                // These settings are copied once. Later changes to App.Config do not reach an
                // instance that already exists.
                _sSMTP =App .Config.EmailServer .Host ;
                _sPort = App.Config.EmailServer.Port;
                _bEnableSSL = App.Config.EmailServer.EnableSSL ;
                _sUsername = App.Config.EmailServer.Username ;
                _sPassword = App.Config.EmailServer.Password;
                _sEmailSubject = App.Config.Workflow.Email.Subject;
            }
            catch (Exception ex)
            {
                string strMessage = "An error occurred when loading configurations for notification library.";
                logger.Error(strMessage, ex);

                throw;
            }
        }
    }
}
