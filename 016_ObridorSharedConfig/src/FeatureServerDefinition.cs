/*
 * Holds a feature server folder and URL. The Path setter ignores an empty string and appends a
 * backslash when one is missing, so D:\fs becomes D:\fs\. That backslash is a literal, not the
 * system separator that RootPath uses. URL is stored unchanged.
 */
namespace Obridor.Shared.Config
{

    public class FeatureServerDefinition
    {
        private string _path = string.Empty;
        private string _url = string.Empty;

        [Testable(Type = "Directory")]
        public string Path
        {
            get
            {
                return _path;
            }
            set
            {
                if (value != "")
                {
                    if (!value.EndsWith(@"\"))
                    {
                        _path = value + @"\";
                    }
                    else
                    {
                        _path = value;
                    }
                }
            }
        }
        [Testable(Type = "URL")]
        public string URL
        {
            get
            {
                return _url;
            }
            set
            {
                _url = value;
            }
        }
    }
}
