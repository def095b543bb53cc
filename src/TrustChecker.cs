/*
 * Decides once, in the static constructor, whether the assembly that contains ScriptRunner is set
 * up for partially trusted callers, and caches the answer.
 */
using System;
using System.Reflection;
using System.Security;

internal static class TrustChecker
{
	private static readonly bool partiallyTrusted;

	static TrustChecker()
	{
		partiallyTrusted = DetectPartialTrust();
	}

	private static bool DetectPartialTrust()
	{
		bool result;
		try
		{
			// Runtimes before version 4 give false.
			if (Environment.Version.Major < 4)
			{
				return false;
			}
			Assembly ownAssembly = typeof(ScriptRunner).Assembly;
			Assembly securityAssembly = typeof(SecurityCriticalAttribute).Assembly;
			result = false;
			object[] customAttributes = ownAssembly.GetCustomAttributes(inherit: false);
			for (int i = 0; i < customAttributes.Length; i++)
			{
				object attribute = customAttributes[i];
				if (attribute is AllowPartiallyTrustedCallersAttribute)
				{
					result = true;
				}
				else
				{
					Type type = attribute.GetType();
					// An attribute from the security assembly whose full name matches the
					// looked-up string and whose looked-up byte property is not 2 ends the scan
					// with false, whether or not the partial-trust attribute was already seen.
					if (type.Assembly == securityAssembly && StringLookup.GetString(-766023679).Equals(type.FullName, StringComparison.Ordinal) && (byte)type.GetProperty(StringLookup.GetString(-766023618)).GetValue(attribute, null) != 2)
					{
						return false;
					}
				}
			}
		}
		catch
		{
			// Any reflection failure yields false.
			result = false;
		}
		return result;
	}

	public static bool IsPartiallyTrusted()
	{
		return partiallyTrusted;
	}
}
