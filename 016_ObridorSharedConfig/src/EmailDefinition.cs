/*
 * Holds the parts of one email message as five strings: three address fields, a subject and a
 * body. Each setter stores its value unchanged, with no address checks or trimming. Every field is
 * null until assigned, so code reading these values must allow for null.
 */
namespace Obridor.Shared.Config
{
    public class EmailDefinition
    {
        /// <summary>
        /// Unlike the fields of EmailServerDefinition, none of these is initialized to an empty
        /// string.
        /// </summary>
        private string _cc;
        private string _to;
        private string _subject;
        private string _from;
        private string _content;

        [Testable(Type = "EmailAddress")]
        public string CC
        {
            get
            {
                return _cc;
            }
            set
            {
                _cc = value;
            }
        }

        [Testable(Type = "EmailAddress")]
        public string To
        {
            get
            {
                return _to;
            }
            set
            {
                _to = value;
            }
        }

        [Testable(Type = "String")]
        public string Subject
        {
            get
            {
                return _subject;
            }
            set
            {
                _subject = value;
            }
        }

        [Testable(Type = "EmailAddress")]
        public string From
        {
            get
            {
                return _from;
            }
            set
            {
                _from = value;
            }
        }

        [Testable(Type = "String")]
        public string Content
        {
            get
            {
                return _content;
            }
            set
            {
                _content = value;
            }
        }
    }
}
