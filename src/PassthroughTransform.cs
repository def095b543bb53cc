/*
 * Adapts a CipherCore to the DataAccessor interface by forwarding block count, chunk and
 * whole-buffer transforms, and disposal straight to the core, adding no state of its own;
 * IsReusable always reports true.
 */
using System.Runtime.CompilerServices;

internal sealed class PassthroughTransform : DataAccessor
{
	private readonly CipherCore core;

	public PassthroughTransform(CipherCore core)
	{
		this.core = core;
	}

	public override void Dispose()
	{
		core.__n58117910dd7a3e7999ab4039();
	}

	[SpecialName]
	public override bool IsReusable()
	{
		return true;
	}

	[SpecialName]
	public override int GetBlockCount()
	{
		return core.__n066e94b4e0014439b245626d();
	}

	public override int TransformChunk(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset)
	{
		return core.__nb2e019eedca12b6e7e8af093(input, inputOffset, inputCount, output, outputOffset);
	}

	public override byte[] TransformBytes(byte[] input, int inputOffset, int inputCount)
	{
		return core.__ne7322fa47051e67f32d00b44(input, inputOffset, inputCount);
	}
}
