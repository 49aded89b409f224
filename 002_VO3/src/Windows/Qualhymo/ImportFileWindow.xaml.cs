/*
 * Declares the kinds of file the import window handles and the status values a file can hold
 * during import.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using VO3.BusinessObjects.Extention;
using VO3.BusinessObjects.Qualhymo;
using VO3.BusinessObjects.COtthymo;

namespace VO3.Windows.Qualhymo
{
   public enum ImportFileType
    {
       QualhymoData,
        Rainfall,
       Temperature,
        FlowData
    }
	
	public enum ImportFileStatus {
      None,
      Parsing,
      Valid,
      Invalid
    }
}
