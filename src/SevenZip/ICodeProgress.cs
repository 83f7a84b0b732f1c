namespace SevenZip
{
	// Progress callback of Decoder.Code (may be null).
	public interface ICodeProgress
	{
		void SetProgress(long inSize, long outSize);
	}
}
