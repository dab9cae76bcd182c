using System;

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
      string[] parts = viewBox.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
      MinX = Convert.ToSingle(parts[0]);
      MinY = Convert.ToSingle(parts[1]);
      Width = Convert.ToSingle(parts[2]);
      Height = Convert.ToSingle(parts[3]);
    }
  }
}
