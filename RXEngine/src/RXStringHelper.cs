/*
 * Parses space-separated numbers into float or int arrays, and returns null for null or empty
 * input.
 */
using System;
using System.Collections.Generic;

namespace RXEngine
{
    public class RXStringHelper
    {
        public static float[] ConvertStringToFloatArray(string s)
        {
            if (s == null || s.Length == 0)
                return null;
            // Splits on single spaces only and drops empty tokens, so runs of spaces collapse but
            // tabs stay inside tokens.
            string[] t = s.Split(' ');
            List<string> numList=new List<string>();
            foreach (string str in t)
            {
                if(str!="")
                    numList.Add(str);
            }
            float[] output = new float[numList.Count];
            for (int i = 0; i < output.Length; i++)
            {
                if (!string.IsNullOrEmpty(numList[i]))
                {
                    try
					{
						// Invariant culture makes '.' the decimal point. A token that fails to
						// parse leaves 0 in its slot, so "1.5  x 2" gives [1.5, 0, 2].
						output[i]= Convert.ToSingle(numList[i],System.Globalization.CultureInfo.InvariantCulture);
					}
					catch{}
                }
               
            }
            return output;
        }

        public static int[] ConvertStringToIntArray(string s)
        {
            if (s == null || s.Length == 0)
                return null;
            string[] t = s.Split(' ');
            List<string> numList = new List<string>();
            foreach (string str in t)
            {
                if (str != "")
                    numList.Add(str);
            }
            int[] output = new int[numList.Count];
            for (int i = 0; i < output.Length; i++)
            {
                if (!string.IsNullOrEmpty(numList[i]))
                {
                    try
                    {
                        // Decimal tokens fail here too, so "3 4.5" gives [3, 0].
                        output[i] = Convert.ToInt32(numList[i], System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch { }
                }

            }
            return output;
        }
    }
}
