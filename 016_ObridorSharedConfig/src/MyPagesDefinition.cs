/*
 * One page entry with four text settings: Page, tagged as a URL, plus Source, Title and LayoutXsl,
 * tagged as strings. All start empty, so a missing element reads back as an empty string. The
 * setters store values as given, with no checks.
 */
namespace Obridor.Shared.Config
{
    public class MyPagesDefinition
    {
        private string _page = string.Empty;
        private string _source = string.Empty;
        private string _title = string.Empty;
        private string _layoutXsl = string.Empty;

        [Testable(Type = "URL")]
        public string Page
        {
            get { return _page; }
            set { _page = value; }
        }
        [Testable(Type = "String")]
        public string Source
        {
            get { return _source; }
            set { _source = value; }
        }
        [Testable(Type = "String")]
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }
        [Testable(Type = "String")]
        public string LayoutXsl
        {
            get { return _layoutXsl; }
            set { _layoutXsl = value; }
        }
    }
}
