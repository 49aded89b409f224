/*
 * Lists pixel types by bit depth and sign. Names start with underscores because C# identifiers
 * cannot begin with a digit.
 */
namespace GIS.BusinessObjects
{

  /// <summary>
  /// PixelType constants
  /// </summary>
  public enum MosiacPixelType
  {
    _1_BIT,
    _2_BIT,
    _4_BIT,
    _8_BIT_UNSIGNED,
    _8_BIT_SIGNED,
    _16_BIT_UNSIGNED,
    _16_BIT_SIGNED,
    _32_BIT_UNSIGNED,
    _32_BIT_SIGNED,
    _32_BIT_FLOAT,
    _64_BIT
  };
}
