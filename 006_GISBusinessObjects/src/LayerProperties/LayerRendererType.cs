/*
 * Lists the three renderer kinds a layer can use.
 */
namespace GIS.BusinessObjects.LayerProperties
{

  public enum LayerRendererType
  {
    Simple,
    UniqueValue,
    Stretched
  }
}
