/*
 * Encodes save data as delimited strings in three layers. Convert joins the values of one element
 * with internalSeparator, Code joins elements with elementsSeparator, and the two-part Code joins
 * a strings group and a subjects group with dataTypeSeparator. Decoding splits the same separators
 * in reverse order. emptyCode marks an empty list so it survives a join: joining nothing yields an
 * empty string, which would split back into one blank item.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;


public abstract class SampleCoder {
	
	/// <summary>
	/// Shared by Code and Convert, so an empty group looks the same at either layer.
	/// </summary>
	const string emptyCode = "&#_EMPTY_#&";

	public class Code
	{
		const string dataTypeSeparator = "&#<====>#&";
		const string elementsSeparator = "&#S_CODE#&";

		string codedString;

		public Code(string input) { codedString = input; }
		public Code(params string[] input) { codedString = string.Join(elementsSeparator, input); }
		/// <summary>
		/// Only the codedString of each part is joined, so SplitTypes gives back exactly two Codes
		/// as long as neither part contains dataTypeSeparator.
		/// </summary>
		public Code(Code preservedStrings, Code preservedSubjects) { codedString = string.Join( dataTypeSeparator, new string[] { preservedStrings.codedString, preservedSubjects.codedString }); }

		public static explicit operator string(Code code) {
			return code.codedString;
		}

		public static Code Empty() {
			return new Code (emptyCode);
		}

		public Code[] SplitTypes() {
			return(from s in codedString.Split (new string[] { dataTypeSeparator }, StringSplitOptions.None) select new Code(s)).ToArray();
		}

		public string[] Split() {
			return codedString.Split (new string[] { elementsSeparator }, StringSplitOptions.None);
		}
		
	}

	public static class Convert {

		const string internalSeparator = "&#S_PARAM#&";

		public static string ListIntToString (List<int> list) {
			// Example: [3, 7] becomes 3, internalSeparator, 7; an empty list becomes emptyCode.
			return (list.Count != 0) ? string.Join (internalSeparator, (from i in list select IntToString (i)).ToArray ()) : emptyCode;
		}

		public static string ListFloatToString (List<float> list) {
			return (list.Count != 0) ? string.Join (internalSeparator, (from i in list select FloatToString (i)).ToArray ()) : emptyCode;
		}

		public static List<int> StringToListInt (string coded) {
			// Counterpart of ListIntToString: the marker returns an empty list instead of failing
			// in int.Parse.
			if (coded == emptyCode)
				return new List<int> ();
			string[] array = coded.Split (new string[] { internalSeparator }, StringSplitOptions.None);
			return (from s in array select StringToInt (s)).ToList ();
		}

		public static List<float> StringToListFloat (string coded) {
			if (coded == emptyCode)
				return new List<float> ();
			string[] array = coded.Split (new string[] { internalSeparator }, StringSplitOptions.None);
			return (from s in array select StringToFloat (s)).ToList ();
		}

		public static string VecToString (Vector3 vPos) {
			string x = FloatToString (vPos.x), y = FloatToString (vPos.y), z = FloatToString (vPos.z);
			return string.Join (internalSeparator, new string[] { x, y, z });
		}

		public static string QuaternionToString (Quaternion vPos) {
			string x = FloatToString (vPos.x), y = FloatToString (vPos.y), z = FloatToString (vPos.z), w = FloatToString (vPos.w);
			return string.Join (internalSeparator, new string[] { x, y, z, w });
		}

		public static Vector3 StringToVec (string coded) {
			string[] s = coded.Split (new string[] { internalSeparator }, StringSplitOptions.None);
			return new Vector3 (StringToFloat (s [0]), StringToFloat (s [1]), StringToFloat (s [2]));
		}

		public static Quaternion StringToQuaternion (string coded) {
			string[] s = coded.Split (new string[] { internalSeparator }, StringSplitOptions.None);
			return new Quaternion (StringToFloat (s [0]), StringToFloat (s [1]), StringToFloat (s [2]), StringToFloat (s [3]));
		}

		public static string ColorToString (Color cColor) {
			string r = FloatToString (cColor.r), g = FloatToString (cColor.g), b = FloatToString (cColor.b), a = FloatToString (cColor.a);
			return string.Join (internalSeparator, new string[] { r, g, b, a });
		}

		public static Color StringToColor (string coded) {
			string[] s = coded.Split (new string[] { internalSeparator }, StringSplitOptions.None);
			return new Color (StringToFloat (s [0]), StringToFloat (s [1]), StringToFloat (s [2]), StringToFloat (s [3]));
		}

		public static string MaterialsToString (Material[] materials) {
			List<string> list = new List<string> ();
			for (int i = 1; i < materials.Length; ++ i)
				list.Add (ColorToString (materials [i].color));
			return string.Join (internalSeparator, list.ToArray ());
		}

		public static Color[] StringToColors (string coded) {
			// Reads four floats per colour in ColorToString order after blank parts are dropped; a
			// count not divisible by four runs past the array's end.
			string[] s = coded.Split (new string[] { internalSeparator }, StringSplitOptions.RemoveEmptyEntries);
			List<Color> colors = new List<Color> ();
			for (int i = 0; i < s.Length; i += 4)
				colors.Add (new Color (StringToFloat (s [i]), StringToFloat (s [i + 1]), StringToFloat (s [i + 2]), StringToFloat (s [i + 3])));
			return colors.ToArray ();
		}


		#region primitive
		public static string IntToString (int i) {
			return i.ToString ();
		}

		public static int StringToInt (string s) {
			return int.Parse (s);
		}

		public static string FloatToString (float f) {
			// Writes three decimals with group separators, so 1234.5678 becomes 1,234.568 where
			// commas group digits. float.Parse accepts the group separator, and precision beyond
			// three places is lost on reload.
			return f.ToString ("n3");
		}

		public static float StringToFloat(string s) {
			return float.Parse (s);
		}

		public static string BoolToString (bool b) {
			return b ? "1" : "0";
		}

		/// <summary>
		/// Any string other than 1 reads back as false, including emptyCode.
		/// </summary>
		public static bool StringToBool (string s) {
			return s == "1";
		}
		#endregion
	}
}
