using System;
using Android.Graphics;

namespace TorbeNix.Droid
{
    /// <summary>
    /// Encoding options.
    /// </summary>
    public class EncodingOptions
    {
        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        /// <value>The height.</value>
        public int Height { get; set; }
        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        /// <value>The width.</value>
        public int Width { get; set; }

        /// <summary>
        /// Gets or sets the margin.
        /// </summary>
        /// <value>The margin.</value>
        public int Margin { get; set; }

        /// <summary>
        /// Gets or sets the renderer.
        /// </summary>
        /// <value>The renderer.</value>
        public static Color Renderer { get; set; }
        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        /// <value>The version.</value>
        public int Version { get; set; }
        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        /// <value>The color.</value>
        public Color Color { get; set; }
        /// <summary>
        /// Gets or sets the logo.
        /// </summary>
        /// <value>The logo.</value>
        public Bitmap Logo { get; set; }
        /// <summary>
        /// Gets or sets the overlay.
        /// </summary>
        /// <value>The overlay.</value>
        public Bitmap Overlay { get; set; }
        /// <summary>
        /// Gets or sets the error correction.
        /// </summary>
        /// <value>The error correction.</value>
        public string ErrorCorrection { get; set; }
    }
}
