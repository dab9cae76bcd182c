/*
 * Turns an SVG transform attribute string into a GDI+ Matrix. The constructor records where each
 * operation keyword first appears, sorts the operations by that position, and reads their numeric
 * arguments with regexes. BuildMatrix then replays the operations that are present, in that order,
 * into CombinedMatrix. The matrix form skips all of this and fills CombinedMatrix directly from
 * its six numbers. Combine joins two parsed transforms by multiplying their matrices into a clone.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using App.Text;

namespace Controls
{
  internal class SvgTransform
  {
    public float TranslateX;

    public float TranslateY;

    public float RotateAngle;

    public float RotateCenterX;

    public float RotateCenterY;

    public float ScaleX;

    public float ScaleY;

    public float SkewX;

    public float SkewY;

    public Matrix CombinedMatrix;

    /// <summary>
    /// Pairs of keyword and first index in the source string; an index of -1 means the keyword does
    /// not appear.
    /// </summary>
    private List<KeyValuePair<string, int>> operationOrder = new List<KeyValuePair<string, int>>();

    /// <summary>
    /// Fields are copied by assignment, so the clone shares the same operationOrder list and
    /// CombinedMatrix object as the source.
    /// </summary>
    public SvgTransform(SvgTransform other)
    {
      TranslateX = other.TranslateX;
      TranslateY = other.TranslateY;
      RotateAngle = other.RotateAngle;
      RotateCenterX = other.RotateCenterX;
      RotateCenterY = other.RotateCenterY;
      ScaleX = other.ScaleX;
      ScaleY = other.ScaleY;
      SkewX = other.SkewX;
      SkewY = other.SkewY;
      operationOrder = other.operationOrder;
      CombinedMatrix = other.CombinedMatrix;
    }

    public SvgTransform(string transform)
    {
      // IndexOf finds only the first occurrence, so a keyword used twice keeps its first position,
      // and the regexes below read only their first match.
      operationOrder.Add(new KeyValuePair<string, int>(StringTable.GetString216(), transform.IndexOf(StringTable.GetString216())));
      operationOrder.Add(new KeyValuePair<string, int>(StringTable.GetString153(), transform.IndexOf(StringTable.GetString153())));
      operationOrder.Add(new KeyValuePair<string, int>(StringTable.GetString217(), transform.IndexOf(StringTable.GetString217())));
      operationOrder.Add(new KeyValuePair<string, int>(StringTable.GetString218(), transform.IndexOf(StringTable.GetString219())));
      operationOrder.Add(new KeyValuePair<string, int>(StringTable.GetString220(), transform.IndexOf(StringTable.GetString221())));
      // Sorting by index puts absent operations (-1) first, where BuildMatrix skips them; the
      // present ones end up in the order they are written.
      operationOrder.Sort((left, right) => left.Value.CompareTo(right.Value));

      // When the matrix form is found, its six numbers become CombinedMatrix directly and every
      // other operation in the string is ignored; fewer than six numbers throws
      // IndexOutOfRangeException.
      if (transform.Contains(StringTable.GetString222()))
      {
        Regex matrixRegex = new Regex(StringTable.GetString223(), RegexOptions.IgnoreCase);
        float[] values = matrixRegex.Match(transform).Groups[1].Value
          .Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries)
          .Select(value => Convert.ToSingle(value, CultureInfo.InvariantCulture))
          .ToArray();
        CombinedMatrix = new Matrix(values[0], values[1], values[2], values[3], values[4], values[5]);
        return;
      }

      if (transform.Contains(StringTable.GetString216()))
      {
        Regex translateRegex = new Regex(StringTable.GetString224());
        Match match = translateRegex.Match(transform);
        TranslateX = Convert.ToSingle(match.Groups[1].Value, CultureInfo.InvariantCulture);
        TranslateY = Convert.ToSingle(match.Groups[2].Value, CultureInfo.InvariantCulture);
      }

      if (transform.Contains(StringTable.GetString153()))
      {
        Regex rotateRegex = new Regex(StringTable.GetString225());
        string[] parts = rotateRegex.Match(transform).Groups[1].Value.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
        RotateAngle = Convert.ToSingle(parts[0], CultureInfo.InvariantCulture);
        // Without a center the rotation is about the origin, because the center fields stay 0.
        if (parts.Length > 1)
        {
          RotateCenterX = Convert.ToSingle(parts[1], CultureInfo.InvariantCulture);
          RotateCenterY = Convert.ToSingle(parts[2], CultureInfo.InvariantCulture);
        }
      }

      if (transform.Contains(StringTable.GetString217()))
      {
        Regex scaleRegex = new Regex(StringTable.GetString226());
        string[] parts = scaleRegex.Match(transform).Groups[1].Value.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
        ScaleX = Convert.ToSingle(parts[0], CultureInfo.InvariantCulture);
        // A single argument scales both axes equally.
        ScaleY = ScaleX;
        if (parts.Length > 1)
        {
          ScaleY = Convert.ToSingle(parts[1], CultureInfo.InvariantCulture);
        }
      }

      if (transform.Contains(StringTable.GetString219()))
      {
        Regex skewXRegex = new Regex(StringTable.GetString227());
        string[] parts = skewXRegex.Match(transform).Groups[1].Value.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
        SkewX = Convert.ToSingle(parts[0], CultureInfo.InvariantCulture);
      }

      if (transform.Contains(StringTable.GetString221()))
      {
        Regex skewYRegex = new Regex(StringTable.GetString228());
        string[] parts = skewYRegex.Match(transform).Groups[1].Value.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
        SkewY = Convert.ToSingle(parts[0], CultureInfo.InvariantCulture);
      }

      CombinedMatrix = BuildMatrix();
    }

    /// <summary>
    /// Each present operation is prepended in written order, so the last one written acts on points
    /// first. Example: a translation of 10 along x written before a scale of 2 maps (1, 0) to (2,
    /// 0) through the scale and then to (12, 0) through the translation.
    /// </summary>
    public Matrix BuildMatrix()
    {
      Matrix matrix = new Matrix();
      bool skewApplied = false;
      foreach (KeyValuePair<string, int> operation in operationOrder)
      {
        if (operation.Value >= 0)
        {
          if (operation.Key.Equals(StringTable.GetString216()))
          {
            matrix.Translate(TranslateX, TranslateY, MatrixOrder.Prepend);
          }
          else if (operation.Key.Equals(StringTable.GetString153()))
          {
            matrix.RotateAt(RotateAngle, new PointF(RotateCenterX, RotateCenterY), MatrixOrder.Prepend);
          }
          else if (operation.Key.Equals(StringTable.GetString217()))
          {
            matrix.Scale(ScaleX, ScaleY, MatrixOrder.Prepend);
          }
          else if (operation.Key.Equals(StringTable.GetString218()) || operation.Key.Equals(StringTable.GetString220()))
          {
            // Both skew operations share one Shear call, placed at whichever skew keyword comes
            // first. The angles are in degrees and are turned into tangents, so 45 gives a shear
            // factor of 1.
            if (!skewApplied)
            {
              skewApplied = true;
              matrix.Shear((float)Math.Tan(SkewX * Math.PI / 180.0), (float)Math.Tan(SkewY * Math.PI / 180.0), MatrixOrder.Prepend);
            }
          }
        }
      }
      CombinedMatrix = matrix;
      return matrix;
    }

    public SvgTransform Clone()
    {
      return new SvgTransform(this);
    }

    public SvgTransform Combine(SvgTransform other)
    {
      // The result is a clone whose matrix applies this transform first and other's appended
      // after, so points pass through this transform and then through other.
      SvgTransform result = Clone();
      // Multiplying a fresh identity matrix by CombinedMatrix copies it, so the matrix shared with
      // the source is left untouched.
      Matrix matrix = new Matrix();
      matrix.Multiply(CombinedMatrix);
      matrix.Multiply(other.CombinedMatrix, MatrixOrder.Append);
      result.CombinedMatrix = matrix;
      return result;
    }
  }
}
