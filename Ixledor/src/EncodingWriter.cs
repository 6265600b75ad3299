using System.IO;

internal sealed class EncodingWriter
	: AsnWriter
{
	public EncodingWriter(Stream os)
		:base(os)
	{
	}
}
