using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What each kind of share sends through the device's share sheet.
/// </summary>
public class SocialSettings : ScriptableObject
{
	[Serializable]
	public class NativeShareParams
	{
		public SocialShareType type;
		public string text;
		public string uri;

		public string GetURI()
		{
			return uri;
		}
	}

	public List<NativeShareParams> nativeShareParams = new List<NativeShareParams>();

	/// <summary>
	/// The share text and link of that kind of share; null when the settings give none.
	/// </summary>
	public NativeShareParams GetNativeShareParams(SocialShareType type)
	{
		return nativeShareParams.Find(p => p.type == type);
	}
}//EndOfclass
