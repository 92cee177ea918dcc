/*
 * Keeps the frames of an animated image as separate Image objects and hands them out one after
 * another. The path and resource constructors read every frame from a stream, and GetNextFrame
 * moves a cursor through them and wraps around.
 */
using System.Collections.Generic;
using System.IO;
using System.Drawing;

namespace Obridor.Shared.Core
{
    /// <summary>
    /// Handles GIF stuff
    /// </summary>
    public class GifImage
    {
        private List<Image> frames = new List<Image>();

        private System.Drawing.Imaging.FrameDimension dimension;
        private int frameCount;
        private int currentFrame = -1;
        private int step = 1;

        public GifImage()
        {
        }

        public GifImage(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                this.LoadFromStream(stream);
            }
        }

        public GifImage(System.Reflection.Assembly assembly, string resourceName)
        {
            using (var stream = assembly.GetManifestResourceStream(resourceName))
            {
                this.LoadFromStream(stream);
            }
        }

        private void LoadFromStream(Stream stream)
        {
            var gifImage = System.Drawing.Image.FromStream(stream);
            // Only the first frame dimension is used; SelectActiveFrame changes which frame
            // gifImage shows, so each Clone captures one frame on its own.
            dimension = new System.Drawing.Imaging.FrameDimension(gifImage.FrameDimensionsList[0]);

            frameCount = gifImage.GetFrameCount(dimension);

            for (int f = 0; f < frameCount; f++)
            {
                gifImage.SelectActiveFrame(dimension, f);
                this.AddFrame((Image)gifImage.Clone());
            }

        }


        public Image GetNextFrame()
        {
            currentFrame += step;
            // With frameCount 3, successive calls return frames 0, 1, 2, 0 and so on; on the first
            // call the cursor moves from -1 to 0.
            if (currentFrame >= frameCount || currentFrame < 1)
            {
                currentFrame = 0;
            }
            return this.GetFrame(currentFrame);
        }


        private System.Drawing.Image GetFrame(int index)
        {
            return frames[index];
        }


        public void AddFrame(Image image)
        {
            frames.Add(image);
        }
    }
}
