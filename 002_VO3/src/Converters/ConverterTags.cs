/*
 * Declares a tag enum whose only member is Inverse.
 */
namespace VO3.Converters
{
	public enum ConverterTags
	{
		Inverse
	}
}
