using System;
using System.Text;
using System.Collections.Generic;
using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager.Internal.Handler
{
	/// <summary>
	/// Can convert a path from (partial) absolute to relative and vice versa.
	/// </summary>
	internal class PathHelper : IPathHelper
	{
		/// <summary>
		/// Transforms the passed <see paramref="path"/> to relative or absolute.
		/// </summary>
		/// <param name="path">The relative or absolute path in the FlexRay model.</param>
		/// <param name="absolutePathPart">The base part of the path which should be converted to relative.</param>
		/// <param name="toRelative">Whether the passed path is absolute and should be converted to relative or not.</param>
		/// <returns>The converted path.</returns>
		public string TransformPath(string path, string absolutePathPart, bool toRelative, out bool couldConvert)
		{
			// A null path is returned as is with couldConvert false; no conversion is tried.
			if(path != null)
			{
				path = path.Trim();
				// A null base becomes empty, which makes the relative branch return the path
				// unchanged and makes Combine yield the path itself.
				if(absolutePathPart == null)
					absolutePathPart = "";

				if(IsPathValid(path))
				{
					if(toRelative)
					{
						return GetRelativePathIfPossible(path, absolutePathPart, out couldConvert);
					}
					else
					{
						// Combine returns the path alone when it is rooted, so couldConvert is
						// true only if normalizing changed it. Example: base C:\proj\model and
						// ..\data\a.txt give C:\proj\data\a.txt.
						string absPath = NormalizePath(System.IO.Path.Combine(absolutePathPart, path));
						couldConvert = absPath != path;
						return absPath;
					}
				}
				else
				{
					couldConvert = false;
					return path;
				}
			}
			else
			{
				couldConvert = false;
				return path;
			}
		}

		#region Helper

		/// <summary>
		/// Checks whether the passed path seems to be a valid path.
		/// </summary>
		/// <param name="path">The absolute or relative path to check.</param>
		/// <returns>Whether the path seems to be valid or not.</returns>
		private static bool IsPathValid(string path)
		{
			// A rooted path is valid only if its root directory exists on this machine, so the
			// result depends on the local file system.
			return  !string.IsNullOrEmpty(path) && !string.IsNullOrEmpty(path.Trim()) && // valid text
					path.IndexOfAny(System.IO.Path.GetInvalidPathChars()) == -1 && // contains no invalid characters
					path.IndexOfAny(new char[]{'?','*','"'}) == -1 && // contains no standard wildcard characters
					(!System.IO.Path.IsPathRooted(path) || // path relative => ok
					 System.IO.Directory.Exists(System.IO.Path.GetPathRoot(path))); // or rooted path with drive that exists
		}

		/// <summary>
		/// Converts the absolulte or relative path to a relative path if possible.
		/// </summary>
		/// <param name="path">The absolute or relative path to convert.</param>
		/// <param name="absolutePath">The base absolute path which should be cut off from the path. The typical base path is the path to the .dsmod file.</param>
		/// <param name="couldConvert">Whether the path could be converted to a relative path or not. Only if true then it was converted, false means the path could not be converted and is still absolute or because it is already a relative path.</param>
		/// <returns>A relative path portion and the converted path.</returns>
		private static string GetRelativePathIfPossible(string path, string absolutePath, out bool couldConvert)
		{
			// A relative path has an empty root and never matches an absolute base, so it comes
			// back unchanged with couldConvert false.
			if(!string.IsNullOrEmpty(path) && !string.IsNullOrEmpty(absolutePath) && // valid paths
				System.IO.Path.GetPathRoot(path).Equals(System.IO.Path.GetPathRoot(absolutePath), System.StringComparison.OrdinalIgnoreCase)) // same drive
			{
				string normalizedPath = NormalizePath(path);
				// Drive paths start with a part such as "C:", whose trailing separator is counted
				// in charlen and must be stepped back over. For paths starting with a separator,
				// that separator is not a part, so no step back is needed.
				int uncOffset = normalizedPath.StartsWith(@"\") || normalizedPath.StartsWith("/") ? 0 : 1;
				// RemoveEmptyEntries drops leading and doubled separators so the parts of both
				// paths line up by index.
				string[] pathParts = normalizedPath.Split(new char[]{System.IO.Path.DirectorySeparatorChar}, StringSplitOptions.RemoveEmptyEntries);
				string[] absolutePathParts = NormalizePath(absolutePath).Split(new char[]{System.IO.Path.DirectorySeparatorChar}, StringSplitOptions.RemoveEmptyEntries);


				int newstart = 0;
				int charlen = 0;
				for(int i = 0; i < absolutePathParts.Length; i++)
				{
					if(i < pathParts.Length && pathParts[i].Equals(absolutePathParts[i], StringComparison.OrdinalIgnoreCase))
					{
						charlen += pathParts[i].Length + 1;
					}
					else
					{
						// Each base part after the shared prefix costs one "..".
						newstart = absolutePathParts.Length - i;
						break;
					}
				}

				couldConvert = true;

				// Example: C:\proj\data\a.txt against base C:\proj\model shares 8 chars with
				// newstart 1, giving .\..\data\a.txt.
				return @"." + CreateString(System.IO.Path.DirectorySeparatorChar + "..", newstart) + normalizedPath.Substring(charlen-uncOffset);
			}
			else
			{
				couldConvert = false;
				return path;
			}
		}

		/// <summary>
		/// Normalizes the passed <see paramref="path"/> removing ".." or "." etc.
		/// </summary>
		/// <param name="path">The path to normalize.</param>
		/// <returns>The normalized and simplyfied path.</returns>
		private static string NormalizePath(string path)
		{
			// Checked before splitting, because the empty first part produced by the leading
			// separator is dropped below.
			bool uncPath = path.StartsWith(@"\");

			// Relative paths keep their "." and ".." parts.
			if(System.IO.Path.IsPathRooted(path) == false) // ignore relative paths, stay in relative domain
				return path;

			string [] pathParts = path.Split(new char[]{System.IO.Path.DirectorySeparatorChar});
			Stack<string> normalizedParts = new Stack<string>(pathParts.Length);

			foreach(string part in pathParts)
			{
				if(part.Equals("..")) // there is nothing that can be "added" on top of "..". remove last entry if there is more than the drive
				{
					// Keeps the first part (the drive), so ".." never climbs above the root:
					// C:\..\x becomes C:\x.
					if(normalizedParts.Count > 1)
						normalizedParts.Pop();
				}
				else if(part.Equals("."))
				{
					// nothing to do here : this is the current directory
				}
				else
				{
					if(!string.IsNullOrEmpty(part.Trim()))
						normalizedParts.Push(part);
				}
			}


			StringBuilder normalizedPath = new StringBuilder();

			if(uncPath)
				normalizedPath.Append(@"\");

			string [] normalizedPathParts = normalizedParts.ToArray();
			// Stack.ToArray yields the newest part first, so the array is reversed back into path
			// order.
			Array.Reverse(normalizedPathParts);
			foreach(string part in normalizedPathParts)
			{
				if(normalizedPath.Length == 0)
					normalizedPath.Append(part);
				else
					normalizedPath.AppendFormat("{0}{1}", System.IO.Path.DirectorySeparatorChar, part);
			}

			// A bare drive such as "C:" would mean that drive's current directory; appending a
			// separator keeps it the root.
			if(normalizedPath.ToString().EndsWith(":")) // only drive => must be root
				normalizedPath.Append(@"\");

			return (path.StartsWith("/") ? "/" : "") + normalizedPath.ToString();
		}

		/// <summary>
		/// Creates an text consisting of <see paramref="count"/> occurences of the given <see paramref="text"/>.
		/// </summary>
		/// <param name="text">The text to use.</param>
		/// <param name="count">The amount of occurences.</param>
		/// <returns>The created text.</returns>
		private static string CreateString(string text, int count)
		{
			StringBuilder sb = new StringBuilder();
			for(int i = 0; i < count; ++i)
			{
				sb.Append(text);
			}
			return sb.ToString();
		}

		#endregion
	}
}
