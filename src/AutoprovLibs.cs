/*
 * Plain data shapes for scheme rows, their lookup lists and parameter rows, plus a parser that
 * turns a params text into a path-to-value dictionary. Scheme and Params carry database columns as
 * they stand, and SchemeComplex bundles schemes with Enumm lists for one page. libParams splits
 * the text on line feeds and keys each line by the text before its first '='. GetParamValue reads
 * that dictionary back and gives null for a path that is absent.
 */
using System;
using System.Collections.Generic;
using HelpersObnorelPublic.Structures;

namespace AutoprovLibs.v2.Structures
{
	//a row of ninja_autoprovSchemes
	public class Scheme
	{
		public string GUID { get; set; }
		public string Description { get; set; }
		public int active { get; set; }
		public int isBrand { get; set; }
		public string phoneId { get; set; }
		public int disablePoll { get; set; }
		public int pollTimer { get; set; }
		public int priorPoll { get; set; }
		public int pollIndex { get; set; }
		public string setupTemplate { get; set; }
		public int brandId { get; set; }
		public int ACSActive { get; set; }
		public string ACSServer { get; set; }
		public int maxLicences { get; set; }
		public DateTime validUntil { get; set; }
		public int forceDisplayName { get; set; }
		public int forceUsername { get; set; }
		public int forceAuthUsername { get; set; }
		public int forcePassword { get; set; }
		public int fetchUrlSequence { get; set; }
		public int Deleted { get; set; }
		public bool hasAlternativeSetupTemplate { get; set; }
	}
	
	public class SchemeComplex
	{
		public List<Scheme> Schemes { get; set; }
		public List<Enumm> Polls { get; set; }
		public List<Enumm> Brands { get; set; }
		public List<Enumm> PollTimers { get; set; }
		public List<Enumm> FetchUrlSequences { get; set; }
	}
}

namespace AutoprovLibs.v2.Structures.DB
{
	//a row of ninja_autoprovParams
	public class Params
	{
		public string SchemeGUID { get; set; }
		public string @params { get; set; }
	}
}

namespace AutoprovLibs.v2
{
	//a params text, one \Path\To\Name=value a line
	public class libParams
	{
		public Dictionary<string, string> AprParams = new Dictionary<string, string>();
		
		/// <summary>
		/// A null text parses as empty. Lines with no '=' or starting with '=' are skipped. Keys
		/// are trimmed, but values keep leading spaces and lose only a trailing \r, so CRLF text
		/// parses like LF text. A repeated key keeps its last value; for example "\A=1\r" gives key
		/// "\A" and value "1".
		/// </summary>
		public libParams(string paramsText)
		{
			foreach(string line in (paramsText ?? "").Split('\n'))
			{
				int equal = line.IndexOf('=');
				if(equal > 0)
					AprParams[line.Substring(0, equal).Trim()] = line.Substring(equal + 1).TrimEnd('\r');
			}
		}
		
		public static string GetParamValue(Dictionary<string, string> aprParams, string path)
		{
			string value;
			// Null marks an absent path only, since parsed values are never null, though they can
			// be empty.
			return aprParams.TryGetValue(path, out value) ? value : null;
		}
	}
}
