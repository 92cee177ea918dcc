using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Drawing;
using log4net;
using Obridor.Shared.Config;

namespace Obridor.Shared.Core 
{
	/// <summary>
	/// Access embedded resources from the assembly.
	/// </summary>
	public class EmbeddedResources
	{        
		private static readonly ILog logger = LogManager.GetLogger("Obridor.Shared.Core");

		/// <summary>
		/// Constructor
		/// </summary>
		private EmbeddedResources()
		{
		}

		/// <summary>
		/// Gets a embedded resource as a string.
		/// </summary>
		/// <param name="assembly">The assembly to extract the resource from.</param>
		/// <param name="resourceName">The name of the resource.</param>
		/// <returns>The resource as a string.</returns>
		public static string GetEmbeddedString(Assembly assembly, string resourceName)
		{
			// A partial name is resolved first. When nothing matches, the stream is null and
			// StreamReader throws ArgumentNullException.
			resourceName = GetResourceName(assembly, resourceName);
			string stringResult="";
			using (Stream stream = assembly.GetManifestResourceStream(resourceName))
			using (StreamReader sr = new StreamReader(stream))
			{
				stringResult = sr.ReadToEnd();
			}
			return stringResult;
		}

		/// <summary>
		/// Gets a embedded resource as a image.
		/// </summary>
		/// <param name="assembly">The assembly to extract the resource from.</param>
		/// <param name="resourceName">The name of the resource.</param>
		/// <returns>The resource as a image.</returns>
		public static System.Drawing.Image GetEmbeddedImage(Assembly assembly, string resourceName)
		{
			resourceName = GetResourceName(assembly, resourceName);
			System.Drawing.Image imageOut = null ;
			using (Stream stream = assembly.GetManifestResourceStream(resourceName))
			{
				// The decoded image is copied into a new Bitmap because an Image from FromStream
				// needs its stream kept open. The copy stays usable after the stream is disposed.
				// The first Image is not disposed here.
				imageOut = EmbeddedResources.CopyImage(System.Drawing.Image.FromStream(stream));
				stream.Close();
			}
			return imageOut ;
		}

		/// <summary>
		/// For embedded resources, given the assembly and a possibly partial resource name, fetch the full name.
		/// </summary>
		/// <param name="assembly">The assembly to check the resources against.</param>
		/// <param name="resourceName">A possibly partial resource name.</param>
		/// <returns>The full resource name.</returns>
		public static string GetResourceName(Assembly assembly, string resourceName)
		{
			// Lookup order is the exact name, then "AssemblyName.name", then the first name that
			// ends with the given text. In the last step, "a.png" would also match "data.png", and
			// the order depends on GetManifestResourceNames.
			List<string> resourceNames = new List<string>(assembly.GetManifestResourceNames());
			if (resourceNames.Contains(resourceName))
				// good - found the resource name without any qualifications
				return resourceName;

			// if the base name was passed in, build the fully qualified name
			string assemblyName = assembly.GetName().Name;
			if (resourceNames.Contains(string.Format("{0}.{1}", assemblyName, resourceName)))
				return string.Format("{0}.{1}", assemblyName, resourceName);

			// last attempt, find the first name that ends with the resourceName
			foreach (string rn in resourceNames)
			{
				if (rn.EndsWith(resourceName))
					return rn;
			}

			// unable to find the resource name, return the passed in name
			return resourceName;
		}	
		#region Local Functions
		private static System.Drawing.Image CopyImage(System.Drawing.Image source)
		{
			// Drawing onto a new bitmap gives a 32bpp ARGB copy of the first frame only, and any
			// animation or palette is lost.
			Bitmap bitmap = new Bitmap(source.Width, source.Height);
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				g.DrawImage(source, 0, 0, source.Width, source.Height);
			}
			return bitmap;
		}
		#endregion
	}
}
