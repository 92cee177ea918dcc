/*
 * Map server settings whose setters normalise their input. Both directory paths gain a trailing
 * backslash, Version is rounded to one decimal place, and MaxCalls falls back to 3 until a value
 * is set.
 */
using System;
using System.Xml.Serialization;

namespace Obridor.Shared.Config
{
    public class MapServerDefinition
    {
        private string _imagePath = string.Empty, _templatesPath = string.Empty, _url = string.Empty;
        private decimal? _version;
        private int? _maxCalls;

        [Testable(Type = "Directory")]
        public string ImagePath
        {
            get { return _imagePath; }
            set
            {
                // An empty string is ignored and keeps the earlier value; null passes this test
                // and then throws at EndsWith.
                if (value != "")
                {
                    // Example: "maps" is stored as "maps\", while "maps\" is stored unchanged.
                    // TemplatesPath applies the same rule.
                    if (!value.EndsWith("\\"))
                        _imagePath = value + "\\";
                    else _imagePath = value;
                }
            }
        }
        [Testable(Type = "Directory")]
        public string TemplatesPath
        {
            get { return _templatesPath; }
            set
            {
                if (value != "")
                {
                    if (!value.EndsWith(@"\"))
                        _templatesPath = value + @"\";
                    else _templatesPath = value;
                }
            }
        }
        [Testable(Type = "URL")]
        public string URL
        {
            get { return _url; }
            set { _url = value; }
        }
        [Testable(Type = "decimal")]
        public decimal Version
        {
            // Returns the decimal default when no version has been set, including when the
            // XML has no Version element.
            get { return _version.GetValueOrDefault(); }
            // Math.Round on decimal rounds halves to even, so 1.25 becomes 1.2 and 1.35 becomes
            // 1.4.
            set { _version = Math.Round(value, 1); }
        }
        [Testable(Type = "Int")]
        public int MaxCalls
        {
            get
            {
                // Only a never-set value gets 3; an explicit 0 is returned as 0.
                if (_maxCalls == null)
                {
                    return 3;
                }
                else
                {
                    return _maxCalls.Value;
                }
            }
            set { _maxCalls = value; }
        }

    }
}
