/*
 * Derives key bytes with Rfc2898DeriveBytes and switches to gg, built from the same password, salt
 * and iteration count, whenever the standard class cannot be created or fails.
 */
using System;
using System.Security.Cryptography;

internal sealed class FallbackDeriveBytes : DeriveBytes
{
	/// <summary>
	/// Shared by all instances: after one failure, later instances skip the standard class
	/// entirely.
	/// </summary>
	private static volatile bool standardUnavailable;

	private DeriveBytes inner;

	private readonly byte[] password;

	private readonly byte[] salt;

	private readonly int iterations;

	public FallbackDeriveBytes(byte[] password, byte[] salt, int iterations)
	{
		this.password = password;
		this.salt = salt;
		this.iterations = iterations;
		if (!standardUnavailable)
		{
			try
			{
				inner = new Rfc2898DeriveBytes(password, salt, iterations);
			}
			catch
			{
				standardUnavailable = true;
			}
		}
		if (inner == null)
		{
			inner = new gg(password, salt, iterations);
		}
	}

	public override byte[] GetBytes(int count)
	{
		byte[] result = null;
		if (!standardUnavailable)
		{
			try
			{
				result = inner.GetBytes(count);
			}
			catch
			{
				standardUnavailable = true;
			}
		}
		// The fallback builds its gg once and keeps it, so later calls continue the
		// derivation instead of starting again.
		if (result == null)
		{
			if (!(inner is gg))
			{
				inner = new gg(password, salt, iterations);
			}
			result = inner.GetBytes(count);
		}
		return result;
	}

	public override void Reset()
	{
		// Reset is not supported, so a derivation cannot be restarted on the same instance.
		throw new NotSupportedException();
	}
}
