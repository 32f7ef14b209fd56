/*
 * Parses an aspect ratio given as text, then searches for a video resolution that keeps that ratio
 * with both sides even and the stepped side a multiple of 8. The constructor produces a numeric
 * ratio and a display string. GetProportionateRes walks candidate sizes from the desired width or
 * height, logs each candidate with its percentage error to sbResult, and returns the lowest-error
 * one. Problems are reported through sbResult rather than thrown.
 */
using System;
using System.Text;

namespace FastVideoConvertor
{
  public class cResizeResolution
  {
    /// <summary>
    /// These are the search's starting point and stop bound. GetProportionateRes also returns
    /// nWidth x nHeight when the ratio is invalid.
    /// </summary>
    int nWidth = 320;
    int nHeight = 240;
    public int DesiredVideoWidth { get { return nWidth; } set { nWidth = value; } }
    public int DesiredVideoHeight { get { return nHeight; } set { nHeight = value; } }

    double width;
    double height;
    double ratio;
    string ratioString = string.Empty;

    double ratioError;
    /// <summary>
    /// Step between candidates, and the divisor a candidate side must match to be accepted.
    /// </summary>
    byte modular = 8;

    /// <summary>
    /// Never cleared, so parsing and every later search append to the same text.
    /// </summary>
    public StringBuilder sbResult = new StringBuilder();

    /// <summary>
    /// All working values start at zero, so without the string constructor GetProportionateRes
    /// reports an invalid ratio.
    /// </summary>
    public cResizeResolution()
    {
      width = height = ratio = ratioError;
    }

    public cResizeResolution(string ratio)
    {
      string[] res = null;
      bool hasDelimiter = true;
      width = height = this.ratio = ratioError;
      try
      {
        // Delimiters are tried in order: slash, colon, then lowercase x. Input with none is read
        // as a plain number such as 1.5.
        if (ratio.Contains("/"))
        {
          res = ratio.Split('/');
        }
        else if (ratio.Contains(":"))
        {
          res = ratio.Split(':');
        }
        else if (ratio.Contains("x"))
        {
          res = ratio.Split('x');
        }
        else
        {
          hasDelimiter = false;
          this.ratio = Convert.ToDouble(ratio);
          this.ratioString = Convert.ToString(this.ratio);
        }
        if (hasDelimiter)
        {
          // Input such as 4:3:2 splits into three parts and is rejected, leaving ratio at zero.
          if (res.Length != 2)
          {
            sbResult.Append("Unrecognizable ratio format." + Environment.NewLine);
            return;
          }
          width = Convert.ToDouble(res[0]);
          height = Convert.ToDouble(res[1]);
          // A zero side leaves ratio at zero, which GetProportionateRes treats as invalid.
          if (width == 0 || height == 0)
          {
            sbResult.Append("Ratio cannot be 0 or infinity." + Environment.NewLine);
            return;
          }
          this.ratio = width / height;

          if (width % 1 == 0)
            ratioString += (int)width;
          else
            ratioString += width;
          ratioString += ':';
          if (height % 1 == 0)
            ratioString += (int)height;
          else
            ratioString += height;

          // Whole-number sides are reduced for display only: 1920x1080 has GCD 120 and shows as
          // 16:9, while ratio is already 1.777...
          if (width % 1 == 0 && height % 1 == 0)
          {
            int GCD = (int)Euclid_GCD((int)width, (int)height);
            width /= GCD;
            height /= GCD;
            ratioString = (int)width + ":" + (int)height;
          }
        }
      }
      catch (Exception e)
      {
        sbResult.Append(e.Message + Environment.NewLine);
      }
      // Only ratio and ratioString carry into the search, which sets its own width and height.
      width = height = 0;
    }

    public string GetProportionateRes()
    {
      string res = String.Empty;
      double best = 100;
      try
      {
        res = nWidth + "x" + nHeight;
        sbResult.Append("===== iPod VIDEO RESOLUTION CALCULATOR =====" + Environment.NewLine);
        if (ratio > 0)
        {
          sbResult.Append("Ratio: " + ratioString + " = " + ratio + Environment.NewLine);
        }
        else
        {
          sbResult.Append("Invalid ratio; user entered: \"" + ratioString + "\"." + Environment.NewLine);
          return res;
        }
        // A square ratio uses the desired height for both sides, e.g. 240x240, with no search.
        if (ratio == 1)
        {
          res = String.Format("{0}x{0}", nHeight);
          best = 0;
          sbResult.Append(res + Environment.NewLine);
        }
        else if (ratio < 1)
        {
          // Portrait ratios step the height up from nHeight and derive the width, stopping once
          // the width passes nWidth. For 3:4 at 240, widths 180 and 186 are skipped, then height
          // 256 gives width 192 with 0% error.
          height = nHeight;
          bool noResFound = true;
          do
          {
            width = (int)(height * ratio);
            if (width % 2 != 0)
              width++;
            ratioError = Math.Abs(100 * (width / height - ratio) / ratio);
            if (width % modular == 0)
            {
              if (noResFound)
                noResFound = false;
              sbResult.Append((int)width + " / " + ratioString + " = " + (int)height + ", AR % error: " + ratioError + ", " + Environment.NewLine);
              sbResult.Append("res: " + (int)width + "x" + (int)height + Environment.NewLine);
              // Only a strictly lower error replaces the current best, so ties keep the earlier
              // candidate.
              if (ratioError < best)
              {
                best = ratioError;
                res = (int)width + "x" + (int)height;
              }
            }
            height += modular;
          } while (width <= nWidth);
          // With no width that is a multiple of 8, the even width for the desired height is used
          // as is.
          if (noResFound)
          {
            height = nHeight;
            width = (int)(height * ratio);
            if (width % 2 != 0)
              width++;
            sbResult.Append("No resolutions found; choosing resolution " + (int)width + "x" + (int)height + Environment.NewLine);
            best = 0;
            res = (int)width + "x" + (int)height;
          }
        }
        else
        {
          // Landscape ratios step the width up from nWidth and derive the height, stopping once
          // the height passes nHeight. For 16:9 at 320, height 180 is skipped, then width 328
          // gives height 184 with about 0.27% error.
          width = nWidth;
          bool noResFound = true;
          do
          {
            height = (int)(width / ratio);
            if (height % 2 != 0)
              height++;
            ratioError = Math.Abs(100 * (width / height - ratio) / ratio);
            if (height % modular == 0)
            {
              if (noResFound)
                noResFound = false;
              sbResult.Append((int)width + " / " + ratioString + " = " + (int)height + ", AR % error: " + ratioError + ", " + Environment.NewLine);
              sbResult.Append("res: " + (int)width + "x" + (int)height + Environment.NewLine);
              if (ratioError < best)
              {
                best = ratioError;
                res = (int)width + "x" + (int)height;
              }
            }
            width += modular;
          } while (height <= nHeight);
          if (noResFound)
          {
            width = nWidth;
            height = (int)(width / ratio);
            if (height % 2 != 0)
              height++;
            sbResult.Append("No resolutions found; choosing resolution " + (int)width + "x" + (int)height + Environment.NewLine);
            best = 0;
            res = (int)width + "x" + (int)height;
          }
        }
      }
      catch (Exception)
      { 
      }
      // After an exception, this still returns the best size found so far, or the default size.
      return res;
    }
    /// <summary>
    /// Euclid's algorithm by repeated remainders: 1920,1080 -&gt; 1080,840 -&gt; 840,240 -&gt;
    /// 240,120 -&gt; 120,0, giving 120.
    /// </summary>
    private static long Euclid_GCD(long a, long b)
    {
      long a2 = 0;
      while (b != 0)
      {
        a2 = b;
        b = a % b;
        a = a2;
      }
      return a;
    }

  }
}
