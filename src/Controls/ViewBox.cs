/*
 * Parses an SVG viewBox string of four numbers, separated by commas or spaces, into MinX, MinY,
 * Width and Height; an empty string leaves all four at zero.
 */
using System;
using System.Globalization;

namespace Controls
{
  internal class ViewBox
  {
    public float MinX;

    public float MinY;

    public float Width;

    public float Height;

    public ViewBox(string viewBox)
    {
      if (viewBox.Length == 0)
      {
        return;
      }
      // Fewer than four numbers throws IndexOutOfRangeException, and numbers past the fourth are
      // ignored.
      string[] parts = viewBox.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
      MinX = Convert.ToSingle(parts[0], CultureInfo.InvariantCulture);
      MinY = Convert.ToSingle(parts[1], CultureInfo.InvariantCulture);
      Width = Convert.ToSingle(parts[2], CultureInfo.InvariantCulture);
      Height = Convert.ToSingle(parts[3], CultureInfo.InvariantCulture);
    }
  }
}
