/*
 * Reflection and Windows shell helpers: GetDescription returns the text of a member's Description
 * attribute, and TruncatePath shortens a path to fit a character count through the native
 * PathCompactPathEx call.
 */
using System;
using System.Text;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace RalneLio
{
	public static class Helper
	{
		[DllImport("shlwapi.dll")]
		private static extern bool PathCompactPathEx([Out] StringBuilder pszOut, string szPath, int cchMax, int dwFlags);
		

		/// <summary>
		/// Get the description annotation from the class
		/// </summary>
		public static string GetDescription (object ob, string member)
		{
			// A null object, an unknown member name and a member without the attribute all yield
			// an empty string instead of an exception.
			if (ob == null) return "";

			Type type = ob.GetType();
			if (type == null) return "";
			

			MemberInfo[] members = type.GetMember(member);
            if (members == null || members.Length == 0)
                return "";
            // An overloaded name returns several members, and the first one carrying a Description
            // is used.
            foreach (MemberInfo mi in members) {
                object[] attributes = mi.GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (attributes != null && attributes.Length > 0)
                    return ((DescriptionAttribute)attributes[0]).Description;
            }
            return "";
		}

		/// <summary>
		/// Truncates a path to a certain length
		/// </summary>
		public static string TruncatePath(string path, int length)
		{
			StringBuilder sb = new StringBuilder(length);
			// The count passed includes the terminating null, so the result holds at most length
			// minus one characters.
			PathCompactPathEx(sb, path, length, 0);
			return sb.ToString();
		}
	}
}
