using System;
using System.Drawing;

namespace Obridor.Studio.Controls.ComboBoxWithImage
{
    [Serializable]
    public sealed class ComboBoxItem : IDisposable
    {
        private object _value;
        private Image _image;
        private Image _disabledImage;
        private object _tag;
        private string _group;
        private string _tooltip;

        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger("Obridor.Studio.Controls");

        public void Dispose()
        {
            if (_image != null)
            {
                _image.Dispose();
            }

            if (_disabledImage != null)
            {
                _disabledImage.Dispose();
            }
        }

        /// <summary>
        /// value of the item.
        /// </summary>
        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// stored value of the item
        /// </summary>
        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        /// <summary>
        /// Image of the item.
        /// </summary>
        public Image Image
        {
            get { return _image; }
            set { _image = value; }
        }

        /// <summary>
        /// Image of the item.
        /// if Disabled value is null , then Image is Disabled Image
        /// </summary>
        public Image DisabledImage
        {
            get
            {
                // The constructor always stores a non-null disabled image, so this falls back to
                // Image only after DisabledImage is set to null.
                if (_disabledImage != null)
                {
                    return _disabledImage;
                }

                return _image;
            }
            set { _disabledImage = value; }
        }

        public string Group
        {
            get { return _group; }
            set { _group = value; }
        }

        public string Tooltip
        {
            get { return _tooltip; }
            set { _tooltip = value; }
        }



        /// <summary>
        /// Empty value and empty group, which sorts the item among ungrouped entries.
        /// </summary>
        public ComboBoxItem()
            : this("", "")
        {
        }

        /// <summary>
        /// Create from a value
        /// </summary>
        /// <param name="value"></param>
        public ComboBoxItem(object value)
            : this(value, new Bitmap(1, 1), new Bitmap(1, 1), null, "")
        {
        }

        /// <summary>
        /// Create from a value and group
        /// </summary>
        /// <param name="value"></param>
        /// <param name="group"></param>
        public ComboBoxItem(object value, string group)
            : this(value, new Bitmap(1, 1), new Bitmap(1, 1), null, group)
        {
        }

        /// <summary>
        /// Create from a value and string
        /// </summary>
        /// <param name="value"></param>
        /// <param name="image"></param>
        public ComboBoxItem(object value, Image image)
            : this(value, image, new Bitmap(1, 1), null, "")
        {
        }

        /// <summary>
        /// Create from a value, image and tag.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="image"></param>
        /// <param name="group"></param>
        public ComboBoxItem(object value, Image image, string group)
            : this(value, image, new Bitmap(1, 1), null, group)
        {
        }

        /// <summary>
        /// Create from a value and string
        /// </summary>
        /// <param name="value"></param>
        /// <param name="image"></param>
        /// <param name="tag"></param>
        public ComboBoxItem(object value, Image image, object tag)
            : this(value, image, new Bitmap(1, 1), tag, "")
        {
        }

        /// <summary>
        /// Create from a value, image and tag.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="image"></param>
        /// <param name="tag"></param>
        /// <param name="group"></param>
        public ComboBoxItem(object value, Image image, object tag, string group)
            : this(value, image, new Bitmap(1, 1), tag, group)
        {
        }

        /// <summary>
        /// Create from a value, image, disabled Image and tag.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="image"></param>
        /// <param name="disabledImage"></param>
        /// <param name="tag"></param>
        public ComboBoxItem(object value, Image image, Image disabledImage, object tag)
            : this(value, image, disabledImage, tag, "")
        {
        }

        /// <summary>
        /// Create from a value, image, disabled Image and tag.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="image"></param>
        /// <param name="disabledImage"></param>
        /// <param name="tag"></param>
        /// <param name="group"></param>
        public ComboBoxItem(object value, Image image, Image disabledImage, object tag, string group)
        {
            bool imageNotNull = (image != null);
            bool disabledImageNotNull = (disabledImage != null);

            if (!imageNotNull)
            {
                _image = new Bitmap(1, 1);
            }
            else
            {
                _image = image;
            }

            if (!disabledImageNotNull)
            {
                _disabledImage = new Bitmap(1, 1);
            }
            else
            {
                _disabledImage = disabledImage;
            }

            _value = value;
            _tag = tag;
            _group = group;
        }

        /// <summary>
        /// Overrides ToString() method.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Throws if the value is null.
            return _value.ToString();
        }
    }
}
