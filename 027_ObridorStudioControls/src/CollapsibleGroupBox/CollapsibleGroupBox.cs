using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Obridor.Studio.Controls.CollapsibleGroupBox
{
    /// <summary>
    /// A GroupBox that draws its own caption with an optional plus/minus or checkbox toggle,
    /// shrinks to a fixed height when collapsed, and reports the height change so that sibling
    /// controls can be shifted.
    /// </summary>
    public class CollapsibleGroupBox : GroupBox
    {
        public delegate void CollapsedChangedEventHandler(object sender, CollapsedChangedEventArgs e);

        /// <summary>
        /// Height in pixels of a collapsed box, just enough to show the caption line.
        /// </summary>
        private const int _MinimumCollapsableHeight = 15;
        private const int _CaptionDistanceFromEdge = 9;
        private const int _CaptionBackgroundHorizontalBuffer = 1;
        private const int _CaptionBackgroundVerticalBuffer = 0;

        private Rectangle _BoxRectangle;
        private Rectangle _TextRectangle;

        private bool _Collapsed = false;

        public enum TextAlignmentEnum
        {
            Left = 0,
            Centre = 1
            ,
            Right = 2
        }

        //Type of collapsible styles
        public enum CollapsibleMethodEnum
        {
            None = 0,
            PlusMinus = 1,
            Checkbox = 2
        }
        //Raised when the group box is collapsed or expanded.
        [Description("Occurs when the group box is opened or closed.")]
        public event CollapsedChangedEventHandler CollapsedChanged;

        //Remembers the visibility state of the child controls.
        private Dictionary<string, bool> _ChildControlsVisibleState = new Dictionary<string, bool>();

        public CollapsibleGroupBox()
        {
            InitializeComponent();

            Enabled = true;
        }

        /// <summary>
        /// Gets the text size of the groupbox Text.
        /// </summary>
        /// <param name="text">The caption text</param>
        /// <returns>The calculated size of the text</returns>
        private SizeF GetTextSize(string text)
        {
            //Setup defaults
            SizeF sizeF = new SizeF();

            //Using this as our graphics object to measure the text.
            using (Graphics gfx = this.CreateGraphics())
            {
                //Get the size of the text
                sizeF = gfx.MeasureString(text, this.Font);
            }

            //Return the values we get.
            return sizeF;
        }

        /// <summary>
        /// Gets the minimum height that the parent group box has to be to accomodate all of
        /// its child controls.
        /// </summary>
        /// <returns></returns>
        private int GetMinimumHeightNeeded()
        {
            //Remember the minimum height
            int minHeight = 0;

            //Go through each child control and work out if the current size of the groupbox
            //can accomodate all of the children
            foreach (Control control in Controls)
            {
                // Child Bottom is measured from the top of the group box, so the largest Bottom is
                // the height that shows every child.
                if (control.Bottom > minHeight)
                {
                    //Make a note of how much space is required to see the bottom of the control.
                    minHeight = control.Bottom;
                }
            }

            //Return the minimum we currently need to resize to.
            return minHeight;
        }

        /// <summary>
        /// Clears the base caption text so that only the custom caption is drawn.
        /// </summary>
        protected override void OnCreateControl()
        {
            // The base caption is cleared so that GroupBox draws no caption of its own under the
            // custom one; the shadowing Text property keeps the real caption.
            base.OnCreateControl();

            // Set new default text.
            base.Text = "";
        }

        /// <summary>
        /// Keeps the base caption text cleared.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnTextChanged(EventArgs e)
        {
            // Clear current Text.
            base.Text = "";
        }

        /// <summary>
        /// Raises the mouse click event and helps to collapse the group box.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            //Call the base event the MouseClick event.
            base.OnMouseClick(e);

            //Get the location of the mouse as when the event was raised.
            Point mousePositionOfClickEvent = e.Location;

            //Check if this component will even respond to a click.
            if (CollapsibleMethod != CollapsibleMethodEnum.None && Enabled)
            {
                //Check if the click was on the box or caption.
                if (_BoxRectangle.Contains(mousePositionOfClickEvent) || _TextRectangle.Contains(mousePositionOfClickEvent))
                {
                    //Flip the collapse trigger
                    Collapsed = !Collapsed;
                }
            }
        }

        /// <summary>
        /// Paints the group box and handles the collapsiblity of the component.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CollapsibleGroupBox_Paint(object sender, PaintEventArgs e)
        {
            // All positions are in pixels relative to the group box, with the caption always on
            // the top line (Y = 0).
            int caption_X_Position = 0, 
                caption_Y_Position = 0, 
                caption_Width = 0, 
                caption_Height = 0, 
                box_Text_X_Position = 0,
                box_Text_Y_Position = 0, 
                box_X_Position = 0, 
                box_Y_Position = 0, 
                box_Width = 0, 
                box_Height = 0;
            
            Color shadow_Colour = Color.Black, 
                  text_Colour = ForeColor;

            // A disabled box, whose children are disabled with it, is greyed and drawn differently.
            if (!Enabled)
            {
                text_Colour = SystemColors.GrayText;
            }

            //Set the default colours and objects
            SolidBrush brush = new SolidBrush(shadow_Colour);
            // The brush and pen are reused for every colour below through SetBrushColour and are
            // disposed once at the end.
            Pen pen = new Pen(brush);

            //Get the caption size so we can move our graphics around a bit
            SizeF textSize = GetTextSize(Text);            
            
            //Work out where the caption goes and how far the Text should be indented.
            switch (CaptionAlignment)
            {
                case TextAlignmentEnum.Centre:
                    // Centres caption plus its 2 pixel margin: width 200 and text width 40 gives
                    // 100 - 21 = 79.
                    caption_X_Position = this.Width / 2 - ((int)textSize.Width + 2) / 2;
                    break;
                case TextAlignmentEnum.Right:
                    // Right alignment draws at the same left offset as Left.
                    caption_X_Position = 8;
                    break;
                default:
                    caption_X_Position = 8;
                    break;
            }

            //Calculate caption positions
            caption_Y_Position = 0; //Can only be the top line to start with.
            // The 2 extra pixels leave a margin either side of the text.
            caption_Width = (int)textSize.Width + 2;
            caption_Height = (int)textSize.Height;

            //Work out where the text goes
            box_Text_X_Position = caption_X_Position + 1;
            box_Text_Y_Position = caption_Y_Position;

            //Check if we are drawing the + or the checkbox toggles
            if (CollapsibleMethod != CollapsibleMethodEnum.None)
            {
                //Work out where we should put the control boxes
                box_X_Position = caption_X_Position;
                box_Y_Position = caption_Y_Position;

                //Both control boxes are the same size
                box_Width = 11;
                // The toggle is an 11 by 11 square, and the caption and text are pushed right by
                // its width plus a 2 pixel gap.
                box_Height = 11;

                //Add space for the drawing/box
                caption_Width += box_Width + 2;
                box_Text_X_Position += box_Width + 2;

                // Remember where to listen for a click later.
                _BoxRectangle = new Rectangle(box_X_Position, box_Y_Position, box_Width + 1, box_Height + 1);
            }

            #region Changing the drawing pen colour
            //Work out the correct outline colour for the caption etc.
            SetBrushColour(ref brush, ref pen, BackColor);
            
            //Clear any existing graphics
            e.Graphics.FillRectangle(brush, new Rectangle(caption_X_Position, caption_Y_Position, caption_Width, caption_Height));
            #endregion

            // The caption area is first filled with BackColor so that the group box's top border
            // line does not show through the caption.
            if (CollapsibleMethod == CollapsibleMethodEnum.PlusMinus)
            {
                //Three-dimensional frame is around a background.
                //MidColor value = ControlLightLight shadow (Customizable).
                SetBrushColour(ref brush, ref pen, SystemColors.ControlLightLight);
                // The light frame is offset by one pixel down and right behind the dark frame,
                // which gives a raised look.
                e.Graphics.DrawRectangle(pen, box_X_Position + 1, box_Y_Position + 1, box_Width, box_Height);

                //LightColor value = ControlDark shadow(Customizable).                   
                SetBrushColour(ref brush, ref pen, SystemColors.ControlDark);
                e.Graphics.DrawRectangle(pen, box_X_Position, box_Y_Position, box_Width, box_Height);

                //Drawing foreground sign	
                SetBrushColour(ref brush, ref pen, shadow_Colour);

                //DarkColor value = Black (Customizable)
                // Draw Minus sign.

                //Draw horizontal line (if in expanded or collapsed mode).	
                e.Graphics.DrawLine(pen, box_X_Position + 2, 5, box_X_Position + 2 + (box_Width - 4), 5);
                // The minus bar is two pixels thick at fixed rows 5 and 6, which sit in the middle
                // of the box only while box_Y_Position is 0.
                e.Graphics.DrawLine(pen, box_X_Position + 2, 6, box_X_Position + 2 + (box_Width - 4), 6);

                //Draw the vertical line to make it a plus sign when collapsed.
                if (Collapsed)
                {
                    // When collapsed, a two pixel vertical bar at columns 5 and 6 turns the minus
                    // into a plus.
                    e.Graphics.DrawLine(pen, box_X_Position + 5, box_Y_Position + 2, box_X_Position + 5, box_Y_Position + 2 + (box_Height - 4));
                    e.Graphics.DrawLine(pen, box_X_Position + 6, box_Y_Position + 2, box_X_Position + 6, box_Y_Position + 2 + (box_Height - 4));

                }
            }
            else if (CollapsibleMethod == CollapsibleMethodEnum.Checkbox)
            {
                // The checkbox frame is four three-point polylines, dark at the top and left and
                // light at the bottom and right, so the box looks sunken.
                List<Point> points = new List<Point>();

                //Drawing a 3-dimensional frame.

                //1. Line of ControlDark colour
                points.Add(new Point(box_X_Position, box_Y_Position + box_Height));
                points.Add(new Point(box_X_Position, box_Y_Position));
                points.Add(new Point(box_X_Position + box_Width, box_Y_Position));
                SetBrushColour(ref brush, ref pen, SystemColors.ControlDark);
                e.Graphics.DrawLines(pen, points.ToArray());
                points.Clear();

                //2. Line of ControlDarkDark colour
                points.Add(new Point(box_X_Position + (box_Width - 1), box_Y_Position + 1));
                points.Add(new Point(box_X_Position + 1, box_Y_Position + 1));
                points.Add(new Point(box_X_Position + 1, box_Y_Position + (box_Height - 1)));
                SetBrushColour(ref brush, ref pen, SystemColors.ControlDarkDark);
                e.Graphics.DrawLines(pen, points.ToArray());
                points.Clear();

                //3. Line of ControlLightLight colour
                points.Add(new Point(box_X_Position, box_Y_Position + box_Height));
                points.Add(new Point(box_X_Position + box_Width, box_Y_Position + box_Height));
                points.Add(new Point(box_X_Position + box_Width, box_Y_Position));
                SetBrushColour(ref brush, ref pen, SystemColors.ControlLightLight);
                e.Graphics.DrawLines(pen, points.ToArray());
                points.Clear();

                //4. Line of ControlLight colour
                points.Add(new Point(box_X_Position + (box_Width - 1), box_Y_Position + 1));
                points.Add(new Point(box_X_Position + (box_Width - 1), box_Y_Position + (box_Height - 1)));
                points.Add(new Point(box_X_Position + 1, box_Y_Position + (box_Height - 1)));
                SetBrushColour(ref brush, ref pen, SystemColors.ControlLight);
                e.Graphics.DrawLines(pen, points.ToArray());

                //Backcolour filled
                SetBrushColour(ref brush, ref pen, Enabled ? Color.White : SystemColors.Control);
                e.Graphics.FillRectangle(brush, box_X_Position + 2, box_Y_Position + 2, box_Width - 3, box_Height - 3);

                //Checked sign
                if (!Collapsed)
                {
                    //Colors.Black value = Black (Customizable)
                    SetBrushColour(ref brush, ref pen, Color.Black);
                    // Each of these short vertical strokes forms one column of the tick, going
                    // down and then up from left to right; a tick is shown while the box is
                    // expanded.
                    e.Graphics.DrawLine(pen, box_X_Position + 2, box_Y_Position + 2 + 4, box_X_Position + 2, box_Y_Position + 2 + 6);
                    e.Graphics.DrawLine(pen, box_X_Position + 2 + 1, box_Y_Position + 2 + 5, box_X_Position + 2 + 1, box_Y_Position + 2 + 7);
                    e.Graphics.DrawLine(pen, box_X_Position + 2 + 2, box_Y_Position + 2 + 5, box_X_Position + 2 + 2, box_Y_Position + 2 + 7);
                    e.Graphics.DrawLine(pen, box_X_Position + 2 + 3, box_Y_Position + 2 + 4, box_X_Position + 2 + 3, box_Y_Position + 2 + 6);
                    e.Graphics.DrawLine(pen, box_X_Position + 2 + 4, box_Y_Position + 2 + 3, box_X_Position + 2 + 4, box_Y_Position + 2 + 5);
                    e.Graphics.DrawLine(pen, box_X_Position + 2 + 5, box_Y_Position + 2 + 2, box_X_Position + 2 + 5, box_Y_Position + 2 + 4);
                    e.Graphics.DrawLine(pen, box_X_Position + 2 + 6, box_Y_Position + 2 + 1, box_X_Position + 2 + 6, box_Y_Position + 2 + 3);
                    e.Graphics.DrawLine(pen, box_X_Position + 2 + 7, box_Y_Position + 2 + 1, box_X_Position + 2 + 7, box_Y_Position + 2 + 2);
                }
            }

            #region Caption drawing code
            //The text colour
            SetBrushColour(ref brush, ref pen, text_Colour);
            e.Graphics.DrawString(Text, this.Font, brush, new Point(box_Text_X_Position, box_Text_Y_Position));
            // The caption's text area, stored for hit testing in OnMouseClick, which means the hit
            // areas exist only after the first paint.
            _TextRectangle = new Rectangle(box_Text_X_Position, box_Text_Y_Position,
                                           (int)e.Graphics.MeasureString(Text, this.Font).Width,
                                           (int)e.Graphics.MeasureString(Text, this.Font).Height);
            pen.Dispose();
            brush.Dispose();
            #endregion
        }

        /// <summary>
        /// Changes the colour of the brush and the pen
        /// </summary>
        /// <param name="brush">The brush to change</param>
        /// <param name="pen">The pen to change</param>
        /// <param name="colour">The colour to change both to</param>
        private void SetBrushColour(ref SolidBrush brush, ref Pen pen, Color colour)
        {
            brush.Color = colour;
            pen.Color = colour;
        }

        /// <summary>
        /// Gets or sets the captions text of the caption.
        /// </summary>
        [DefaultValue("")]
        [Description("The caption text for the group box")]
        public new string Text { get { return _Text; } set { _Text = value; Invalidate(); } }
        private string _Text;

        /// <summary>
        /// Gets or sets a value which controls whether or not this control is collapsed.
        /// </summary>
        [DefaultValue(false)]
        [Description("Is this group box collapsed?")]
        public bool Collapsed
        {
            get { return _Collapsed; }
            set
            {
                //Don't do anything different if we don't have to.
                if (!value.Equals(_Collapsed))
                {
                    //Remember how high or low to make the controls
                    int movement = 0;

                    //Indicate that this version of the control is collapsed
                    _Collapsed = value;
                    
                    //Collapse or expand the control based on what we are doing now.
                    if (_Collapsed) //Collapse
                    {
                        // Movement is negative on collapse: a box 200 high moves the controls
                        // below it by 15 - 200 = -185.
                        movement = _MinimumCollapsableHeight - Height;
                        Height = _MinimumCollapsableHeight;
                    }
                    else      //Expand
                    {
                        //Get the size we need to be now
                        Height = GetMinimumHeightNeeded() + 10;
                        // Movement is positive on expand, the mirror of the collapse case, and is
                        // measured from the collapsed height.
                        movement = Height - _MinimumCollapsableHeight;
                    }

                    //Raise the event so a parent can reorganise the controls if it wants to.
                    if (CollapsedChanged != null)
                    {
                        // The event is raised only when the value really changes, after Height has
                        // been set.
                        CollapsedChanged(this, new CollapsedChangedEventArgs(_Collapsed, movement));
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the alignment of the caption text.
        /// </summary>
        public TextAlignmentEnum CaptionAlignment { get; set; }

        /// <summary>
        /// Gets or sets the look and feel of the control.
        /// </summary>
        public CollapsibleMethodEnum CollapsibleMethod { get; set; }

        /// <summary>
        /// Gets or sets a value which controls if this control is enabled or not.
        /// </summary>
        [DefaultValue(true)]
        [Description("Is this group box enabled?")]
        public new bool Enabled { get { return base.Enabled; } set { base.Enabled = value; } }

        /// <summary>
        /// Reorganises the controls within the parent by the movement value so that
        /// they are displayed correctly after the group box is collapsed or expanded.
        /// </summary>
        /// <param name="controls">The controls on the parent</param>
        /// <param name="groupBox">The group box</param>
        /// <param name="movement">The amount it moved.</param>
        public static void ReorganiseControls(Control.ControlCollection controls, CollapsibleGroupBox groupBox, int movement)
        {
            //Loop through and move the control up or down depending on movement
            foreach (Control control in controls)
            {
                //Check the control is not the same as groupbox being resized.
                //Also check the control lies within the groupbox bounds
                if (!control.Equals(groupBox)
                    && control.Top >= groupBox.Top
                    && control.Left <= groupBox.Right
                    && control.Right >= groupBox.Left)
                {
                    //Move the control by the required amount
                    control.Top += movement;
                }
            }
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // CollapsibleGroupBox
            // 
            this.Size = new System.Drawing.Size(335, 347);
            this.Paint += new PaintEventHandler(CollapsibleGroupBox_Paint);
            this.ResumeLayout(false);
        }
        #endregion
        #endregion
    }
}
