// Stand-in for the hiding machinery that ran method bodies kept in an encrypted resource
// (EncryptedResourceLoader and its ScriptRunner). That resource is not in the tree and is not made:
// this stand-in has no resource and runs nothing, and every call answers "no result".
using System.IO;
using FenleLin.ECUCom;

internal static class EncryptedResourceLoader
{
	private static readonly ScriptRunner session = new ScriptRunner();

	internal static ScriptRunner GetSession()
	{
		return session;
	}

	/// <summary>
	/// There is no resource: null.
	/// </summary>
	internal static Stream GetResourceStream()
	{
		return null;
	}
}

internal sealed class ScriptRunner
{
	/// <summary>
	/// Runs nothing; the callers that read a result read it as an ECUComResult, so the answer is
	/// ERROR_NORESULT.
	/// </summary>
	internal object Run(Stream resource, string entry, object[] args)
	{
		return ECUComResult.ERROR_NORESULT;
	}

	/// <summary>
	/// Runs nothing.
	/// </summary>
	internal void bkr(Stream resource, string entry, object[] args)
	{
	}
}
