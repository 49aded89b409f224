namespace VO3.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }


        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("VO3.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string ADDFEATURE_DUMMYNODE {
            get {
                return ResourceManager.GetString("ADDFEATURE_DUMMYNODE", resourceCulture);
            }
        }
        
        internal static string ADDFEATURE_E_CREATELINK {
            get {
                return ResourceManager.GetString("ADDFEATURE_E_CREATELINK", resourceCulture);
            }
        }
        
        internal static string ADDFEATURE_E_CREATENODE {
            get {
                return ResourceManager.GetString("ADDFEATURE_E_CREATENODE", resourceCulture);
            }
        }
        
        internal static string ADDFEATURE_E_LINKTYPEMAJOR {
            get {
                return ResourceManager.GetString("ADDFEATURE_E_LINKTYPEMAJOR", resourceCulture);
            }
        }
        
        internal static string ADDFEATURE_E_LINKTYPEMINOR {
            get {
                return ResourceManager.GetString("ADDFEATURE_E_LINKTYPEMINOR", resourceCulture);
            }
        }
        
        internal static string ADDFEATURE_E_LINKTYPEOUTLET {
            get {
                return ResourceManager.GetString("ADDFEATURE_E_LINKTYPEOUTLET", resourceCulture);
            }
        }
        
        internal static string ADDFEATURE_TITLE {
            get {
                return ResourceManager.GetString("ADDFEATURE_TITLE", resourceCulture);
            }
        }
        
        internal static string ADDGEOMETRY_E_SELECTCOMMAND {
            get {
                return ResourceManager.GetString("ADDGEOMETRY_E_SELECTCOMMAND", resourceCulture);
            }
        }
        
        internal static string ADDGEOMETRY_E_SELECTIONINVALID {
            get {
                return ResourceManager.GetString("ADDGEOMETRY_E_SELECTIONINVALID", resourceCulture);
            }
        }
        
        internal static string ASSIGNCATCHBASIN_E_ASSIGNMENT {
            get {
                return ResourceManager.GetString("ASSIGNCATCHBASIN_E_ASSIGNMENT", resourceCulture);
            }
        }
        
        internal static string ASSIGNCATCHBASIN_E_MULTIPLEJUNCTION {
            get {
                return ResourceManager.GetString("ASSIGNCATCHBASIN_E_MULTIPLEJUNCTION", resourceCulture);
            }
        }
        
        internal static string ASSIGNCATCHBASIN_E_SELECTCATCHBASIN {
            get {
                return ResourceManager.GetString("ASSIGNCATCHBASIN_E_SELECTCATCHBASIN", resourceCulture);
            }
        }
        
        internal static string ASSIGNCATCHBASIN_E_SELECTJUNCTION {
            get {
                return ResourceManager.GetString("ASSIGNCATCHBASIN_E_SELECTJUNCTION", resourceCulture);
            }
        }
        
        internal static string ASSIGNCATCHBASIN_TITLE {
            get {
                return ResourceManager.GetString("ASSIGNCATCHBASIN_TITLE", resourceCulture);
            }
        }
        
        internal static string BATCHASSIGNCNVALUES_I_CNVALUES {
            get {
                return ResourceManager.GetString("BATCHASSIGNCNVALUES_I_CNVALUES", resourceCulture);
            }
        }
        
        internal static string BATCHRUN_E_INVALIDRAIN {
            get {
                return ResourceManager.GetString("BATCHRUN_E_INVALIDRAIN", resourceCulture);
            }
        }
        
        internal static string BO_E_FIXDATAGRIDERROR {
            get {
                return ResourceManager.GetString("BO_E_FIXDATAGRIDERROR", resourceCulture);
            }
        }
        
        internal static string BO_E_FIXERRORS {
            get {
                return ResourceManager.GetString("BO_E_FIXERRORS", resourceCulture);
            }
        }
        
        internal static string BUILDWALLS_E_BUILDWALLS {
            get {
                return ResourceManager.GetString("BUILDWALLS_E_BUILDWALLS", resourceCulture);
            }
        }
        
        internal static string BUILDWALLS_SUCCESS {
            get {
                return ResourceManager.GetString("BUILDWALLS_SUCCESS", resourceCulture);
            }
        }
        
        internal static string CALCULATEAREAWEIGHTED_E_PARAMETER {
            get {
                return ResourceManager.GetString("CALCULATEAREAWEIGHTED_E_PARAMETER", resourceCulture);
            }
        }
        
        internal static string CALCULATECN_E_ASSIGNVALUES {
            get {
                return ResourceManager.GetString("CALCULATECN_E_ASSIGNVALUES", resourceCulture);
            }
        }
        
        internal static string CALCULATECN_E_LANDUSEFIELD {
            get {
                return ResourceManager.GetString("CALCULATECN_E_LANDUSEFIELD", resourceCulture);
            }
        }
        
        internal static string CALCULATECN_E_LANDUSELAYER {
            get {
                return ResourceManager.GetString("CALCULATECN_E_LANDUSELAYER", resourceCulture);
            }
        }
        
        internal static string CALCULATECN_E_SOILFIELD {
            get {
                return ResourceManager.GetString("CALCULATECN_E_SOILFIELD", resourceCulture);
            }
        }
        
        internal static string CALCULATECN_E_SOILLAYER {
            get {
                return ResourceManager.GetString("CALCULATECN_E_SOILLAYER", resourceCulture);
            }
        }
        
        internal static string CALCULATECN_I_ASSIGNVALUES {
            get {
                return ResourceManager.GetString("CALCULATECN_I_ASSIGNVALUES", resourceCulture);
            }
        }
        
        internal static string CATCHMENTCREATION_E_FAILED {
            get {
                return ResourceManager.GetString("CATCHMENTCREATION_E_FAILED", resourceCulture);
            }
        }
        
        internal static string CATCHMENTCREATION_E_FLOWACCUMULATIONLAYER {
            get {
                return ResourceManager.GetString("CATCHMENTCREATION_E_FLOWACCUMULATIONLAYER", resourceCulture);
            }
        }
        
        internal static string CATCHMENTCREATION_E_FLOWDIRECTIONLAYER {
            get {
                return ResourceManager.GetString("CATCHMENTCREATION_E_FLOWDIRECTIONLAYER", resourceCulture);
            }
        }
        
        internal static string CATCHMENTCREATION_E_MAJORCHANNELLAYER {
            get {
                return ResourceManager.GetString("CATCHMENTCREATION_E_MAJORCHANNELLAYER", resourceCulture);
            }
        }
        
        internal static string CATCHMENTCREATION_I_SUCESS {
            get {
                return ResourceManager.GetString("CATCHMENTCREATION_I_SUCESS", resourceCulture);
            }
        }
        
        internal static string CATCHMENTCREATION_Q_OVERWRITE {
            get {
                return ResourceManager.GetString("CATCHMENTCREATION_Q_OVERWRITE", resourceCulture);
            }
        }
        
        internal static string CATCHMENTCREATION_TITLE {
            get {
                return ResourceManager.GetString("CATCHMENTCREATION_TITLE", resourceCulture);
            }
        }
        
        internal static string CATCHMENTOUTLETLINK_E_ERROR {
            get {
                return ResourceManager.GetString("CATCHMENTOUTLETLINK_E_ERROR", resourceCulture);
            }
        }
        
        internal static string CATCHMENTOUTLETLINK_TITLE {
            get {
                return ResourceManager.GetString("CATCHMENTOUTLETLINK_TITLE", resourceCulture);
            }
        }
        
        internal static string CATCHMENTPERVIOUSCALCULATION_E_OUTPUTFOLDER {
            get {
                return ResourceManager.GetString("CATCHMENTPERVIOUSCALCULATION_E_OUTPUTFOLDER", resourceCulture);
            }
        }
        
        internal static string CATCHMENTPERVIOUSNESSCALCULATION_SUCCESSFUL {
            get {
                return ResourceManager.GetString("CATCHMENTPERVIOUSNESSCALCULATION_SUCCESSFUL", resourceCulture);
            }
        }
        
        internal static string CLIPRASTER_E_EXTENT {
            get {
                return ResourceManager.GetString("CLIPRASTER_E_EXTENT", resourceCulture);
            }
        }
        
        internal static string CLIPRASTER_E_SOURCELAYER {
            get {
                return ResourceManager.GetString("CLIPRASTER_E_SOURCELAYER", resourceCulture);
            }
        }
        
        internal static string CNSTAREDITOR_E_CN2STARNOTANUMBER {
            get {
                return ResourceManager.GetString("CNSTAREDITOR_E_CN2STARNOTANUMBER", resourceCulture);
            }
        }
        
        internal static string COMMANDCALIBRATION_E_SELECT {
            get {
                return ResourceManager.GetString("COMMANDCALIBRATION_E_SELECT", resourceCulture);
            }
        }
        
        internal static string COMMANDCALIBRATION_E_UDPATE {
            get {
                return ResourceManager.GetString("COMMANDCALIBRATION_E_UDPATE", resourceCulture);
            }
        }
        
        internal static string CreateDelineationMajorNode_TITLE {
            get {
                return ResourceManager.GetString("CreateDelineationMajorNode_TITLE", resourceCulture);
            }
        }
        
        internal static string CREATEMAJORCHANNEL_TITLE {
            get {
                return ResourceManager.GetString("CREATEMAJORCHANNEL_TITLE", resourceCulture);
            }
        }
        
        internal static string CREATEMAJORNODE_E_CREATE {
            get {
                return ResourceManager.GetString("CREATEMAJORNODE_E_CREATE", resourceCulture);
            }
        }
        
        internal static string CREATEMAJORNODE_E_LAYERS {
            get {
                return ResourceManager.GetString("CREATEMAJORNODE_E_LAYERS", resourceCulture);
            }
        }
        
        internal static string CREATEMAJORNODE_TITLE {
            get {
                return ResourceManager.GetString("CREATEMAJORNODE_TITLE", resourceCulture);
            }
        }
        
        internal static string CREATESAGNODE_E_INSERTNODE {
            get {
                return ResourceManager.GetString("CREATESAGNODE_E_INSERTNODE", resourceCulture);
            }
        }
        
        internal static string CREATESAGNODE_E_SAGLAYER {
            get {
                return ResourceManager.GetString("CREATESAGNODE_E_SAGLAYER", resourceCulture);
            }
        }
        
        internal static string CREATESAGNODE_E_SELECTSAGAREABEFORENODE {
            get {
                return ResourceManager.GetString("CREATESAGNODE_E_SELECTSAGAREABEFORENODE", resourceCulture);
            }
        }
        
        internal static string CREATESAGNODE_TITLE {
            get {
                return ResourceManager.GetString("CREATESAGNODE_TITLE", resourceCulture);
            }
        }
        
        internal static string CREATESAGNODE_W_FLOWPATHLAYER {
            get {
                return ResourceManager.GetString("CREATESAGNODE_W_FLOWPATHLAYER", resourceCulture);
            }
        }
        
        internal static string CULVERTCONDITIONING_E_CREATERASTER {
            get {
                return ResourceManager.GetString("CULVERTCONDITIONING_E_CREATERASTER", resourceCulture);
            }
        }
        
        internal static string DESIGNERCANVAS_BACKGROUND {
            get {
                return ResourceManager.GetString("DESIGNERCANVAS_BACKGROUND", resourceCulture);
            }
        }
        
        internal static string DESIGNERCANVAS_E_IMPORT {
            get {
                return ResourceManager.GetString("DESIGNERCANVAS_E_IMPORT", resourceCulture);
            }
        }
        
        internal static string DESIGNSTORMEDIT_E_EXPORT {
            get {
                return ResourceManager.GetString("DESIGNSTORMEDIT_E_EXPORT", resourceCulture);
            }
        }
        
        internal static string DESIGNSTORMEDIT_IMPORTTITLE {
            get {
                return ResourceManager.GetString("DESIGNSTORMEDIT_IMPORTTITLE", resourceCulture);
            }
        }
        
        internal static string DESIGNSTORMEDIT_RATEIMPERIAL {
            get {
                return ResourceManager.GetString("DESIGNSTORMEDIT_RATEIMPERIAL", resourceCulture);
            }
        }
        
        internal static string DESIGNSTORMEDIT_RATEMETRIC {
            get {
                return ResourceManager.GetString("DESIGNSTORMEDIT_RATEMETRIC", resourceCulture);
            }
        }
        
        internal static string DESIGNSTORMEDIT_SELECTSTORM {
            get {
                return ResourceManager.GetString("DESIGNSTORMEDIT_SELECTSTORM", resourceCulture);
            }
        }
        
        internal static string DRMTGENERIC_E_FAILED {
            get {
                return ResourceManager.GetString("DRMTGENERIC_E_FAILED", resourceCulture);
            }
        }
        
        internal static string DRMTGENERIC_E_NOCATCHMENTFEATURES {
            get {
                return ResourceManager.GetString("DRMTGENERIC_E_NOCATCHMENTFEATURES", resourceCulture);
            }
        }
        
        internal static string DRMTGENERIC_E_NORUNS {
            get {
                return ResourceManager.GetString("DRMTGENERIC_E_NORUNS", resourceCulture);
            }
        }
        
        internal static string DRMTGENERIC_E_OUTPUTPATH {
            get {
                return ResourceManager.GetString("DRMTGENERIC_E_OUTPUTPATH", resourceCulture);
            }
        }
        
        internal static string DRMTGENERIC_E_OUTPUTPATHLENGTH {
            get {
                return ResourceManager.GetString("DRMTGENERIC_E_OUTPUTPATHLENGTH", resourceCulture);
            }
        }
        
        internal static string DRMTGENERIC_E_RAIN {
            get {
                return ResourceManager.GetString("DRMTGENERIC_E_RAIN", resourceCulture);
            }
        }
        
        internal static string DRMTGENERIC_E_RAINGAGUETIMESTEP {
            get {
                return ResourceManager.GetString("DRMTGENERIC_E_RAINGAGUETIMESTEP", resourceCulture);
            }
        }
        
        internal static string DRMTGENERIC_E_SELECTRAINGAGUES {
            get {
                return ResourceManager.GetString("DRMTGENERIC_E_SELECTRAINGAGUES", resourceCulture);
            }
        }
        
        internal static string DRMTGENERIC_E_STORMDATETIME {
            get {
                return ResourceManager.GetString("DRMTGENERIC_E_STORMDATETIME", resourceCulture);
            }
        }
        
        internal static string DRMTGENERIC_E_STORMINDEX {
            get {
                return ResourceManager.GetString("DRMTGENERIC_E_STORMINDEX", resourceCulture);
            }
        }
        
        internal static string DRMTGENERIC_E_STORMNUMBER {
            get {
                return ResourceManager.GetString("DRMTGENERIC_E_STORMNUMBER", resourceCulture);
            }
        }
        
        internal static string DRMTGENERIC_I_SUCCEEDED {
            get {
                return ResourceManager.GetString("DRMTGENERIC_I_SUCCEEDED", resourceCulture);
            }
        }
        
        internal static string ELEVATIONPROFILEVIEWMODEL_TITLE {
            get {
                return ResourceManager.GetString("ELEVATIONPROFILEVIEWMODEL_TITLE", resourceCulture);
            }
        }
        
        internal static string ERRORLISTVIEWMODEL_TITLE {
            get {
                return ResourceManager.GetString("ERRORLISTVIEWMODEL_TITLE", resourceCulture);
            }
        }
        
        internal static string FeatureSelection_AllMajorNodes {
            get {
                return ResourceManager.GetString("FeatureSelection_AllMajorNodes", resourceCulture);
            }
        }
        
        internal static string FeatureSelection_SelectedMajorNodes {
            get {
                return ResourceManager.GetString("FeatureSelection_SelectedMajorNodes", resourceCulture);
            }
        }
        
        internal static string FIELDCALCULATOR_E_APPLYFORMULA {
            get {
                return ResourceManager.GetString("FIELDCALCULATOR_E_APPLYFORMULA", resourceCulture);
            }
        }
        
        internal static string FIELDCALCULATOR_E_SYNTAXERROR {
            get {
                return ResourceManager.GetString("FIELDCALCULATOR_E_SYNTAXERROR", resourceCulture);
            }
        }
        
        internal static string FILLSINK_E_SELECTLAYER {
            get {
                return ResourceManager.GetString("FILLSINK_E_SELECTLAYER", resourceCulture);
            }
        }
        
        internal static string FILLSINKS_E_FILLSINKS {
            get {
                return ResourceManager.GetString("FILLSINKS_E_FILLSINKS", resourceCulture);
            }
        }
        
        internal static string FINDMAJORNODEXSECTION_E_CSVFILE {
            get {
                return ResourceManager.GetString("FINDMAJORNODEXSECTION_E_CSVFILE", resourceCulture);
            }
        }
        
        internal static string FINDSAGS_E_FAILED {
            get {
                return ResourceManager.GetString("FINDSAGS_E_FAILED", resourceCulture);
            }
        }
        
        internal static string FLOODPLAINANALYSIS_E_CREATEXSECTIONLAYER {
            get {
                return ResourceManager.GetString("FLOODPLAINANALYSIS_E_CREATEXSECTIONLAYER", resourceCulture);
            }
        }
        
        internal static string FLOODPLAINANALYSIS_E_FAILED {
            get {
                return ResourceManager.GetString("FLOODPLAINANALYSIS_E_FAILED", resourceCulture);
            }
        }
        
        internal static string FLOODPLAINANALYSIS_E_FINDNODECROSSSECTION {
            get {
                return ResourceManager.GetString("FLOODPLAINANALYSIS_E_FINDNODECROSSSECTION", resourceCulture);
            }
        }
        
        internal static string FLOODPLAINANALYSIS_E_GETFLOODDIFFERENCE {
            get {
                return ResourceManager.GetString("FLOODPLAINANALYSIS_E_GETFLOODDIFFERENCE", resourceCulture);
            }
        }
        
        internal static string FLOODPLAINANALYSIS_E_GETFLOODPLAIN {
            get {
                return ResourceManager.GetString("FLOODPLAINANALYSIS_E_GETFLOODPLAIN", resourceCulture);
            }
        }
        
        internal static string FLOODPLAINANALYSIS_E_INTERPOLATECROSSSECTION {
            get {
                return ResourceManager.GetString("FLOODPLAINANALYSIS_E_INTERPOLATECROSSSECTION", resourceCulture);
            }
        }
        
        internal static string FLOODPLAINANALYSIS_E_SELECTOVERLANDNODE {
            get {
                return ResourceManager.GetString("FLOODPLAINANALYSIS_E_SELECTOVERLANDNODE", resourceCulture);
            }
        }
        
        internal static string FLOODPLAINANALYSIS_SUCCESS {
            get {
                return ResourceManager.GetString("FLOODPLAINANALYSIS_SUCCESS", resourceCulture);
            }
        }
        
        internal static string FLOWPATH_E_GENERATEGISLAYERS {
            get {
                return ResourceManager.GetString("FLOWPATH_E_GENERATEGISLAYERS", resourceCulture);
            }
        }
        
        internal static string FLOWPATH_Q_GENERATELAYERSUCESS {
            get {
                return ResourceManager.GetString("FLOWPATH_Q_GENERATELAYERSUCESS", resourceCulture);
            }
        }
        
        internal static string FORMULAGISLOOKUPTABLE_E_DUPLICATEDCOLUMNS {
            get {
                return ResourceManager.GetString("FORMULAGISLOOKUPTABLE_E_DUPLICATEDCOLUMNS", resourceCulture);
            }
        }
        
        internal static string FORMULAGISLOOKUPTABLE_E_EMPTYNAME {
            get {
                return ResourceManager.GetString("FORMULAGISLOOKUPTABLE_E_EMPTYNAME", resourceCulture);
            }
        }
        
        internal static string GENERATECAPTURECURVES_Q_REMOVEEXISTING {
            get {
                return ResourceManager.GetString("GENERATECAPTURECURVES_Q_REMOVEEXISTING", resourceCulture);
            }
        }
        
        internal static string GENERATECAPTURECURVES_SUCCESSFUL {
            get {
                return ResourceManager.GetString("GENERATECAPTURECURVES_SUCCESSFUL", resourceCulture);
            }
        }
        
        internal static string GENERATECAPTURECURVES_TITLE {
            get {
                return ResourceManager.GetString("GENERATECAPTURECURVES_TITLE", resourceCulture);
            }
        }
        
        internal static string GIS_ADDLAYER {
            get {
                return ResourceManager.GetString("GIS_ADDLAYER", resourceCulture);
            }
        }
        
        internal static string GIS_DEMLAYERREQUIRED {
            get {
                return ResourceManager.GetString("GIS_DEMLAYERREQUIRED", resourceCulture);
            }
        }
        
        internal static string GIS_E_REMOVEGROUPLAYER {
            get {
                return ResourceManager.GetString("GIS_E_REMOVEGROUPLAYER", resourceCulture);
            }
        }
        
        internal static string GIS_FILESOURCE {
            get {
                return ResourceManager.GetString("GIS_FILESOURCE", resourceCulture);
            }
        }
        
        internal static string GIS_LANDUSE_ADD2PROJECTERROR {
            get {
                return ResourceManager.GetString("GIS_LANDUSE_ADD2PROJECTERROR", resourceCulture);
            }
        }
        
        internal static string GIS_LANDUSE_NAME {
            get {
                return ResourceManager.GetString("GIS_LANDUSE_NAME", resourceCulture);
            }
        }
        
        internal static string GIS_LANDUSE_TITLE {
            get {
                return ResourceManager.GetString("GIS_LANDUSE_TITLE", resourceCulture);
            }
        }
        
        internal static string GIS_LAYER_DEMFILE {
            get {
                return ResourceManager.GetString("GIS_LAYER_DEMFILE", resourceCulture);
            }
        }
        
        internal static string GIS_LAYER_FILE {
            get {
                return ResourceManager.GetString("GIS_LAYER_FILE", resourceCulture);
            }
        }
        
        internal static string GIS_RASTER_FILE {
            get {
                return ResourceManager.GetString("GIS_RASTER_FILE", resourceCulture);
            }
        }
        
        internal static string GIS_VARIABLE_Q_IMPORT {
            get {
                return ResourceManager.GetString("GIS_VARIABLE_Q_IMPORT", resourceCulture);
            }
        }
        
        internal static string GIS_VARIABLE_W_DELETE {
            get {
                return ResourceManager.GetString("GIS_VARIABLE_W_DELETE", resourceCulture);
            }
        }
        
        internal static string GISCLIP_E_FAIL {
            get {
                return ResourceManager.GetString("GISCLIP_E_FAIL", resourceCulture);
            }
        }
        
        internal static string GISCLIP_E_REQUIRECLIPLAYER {
            get {
                return ResourceManager.GetString("GISCLIP_E_REQUIRECLIPLAYER", resourceCulture);
            }
        }
        
        internal static string GISCLIP_E_REQUIRESOURCELAYER {
            get {
                return ResourceManager.GetString("GISCLIP_E_REQUIRESOURCELAYER", resourceCulture);
            }
        }
        
        internal static string GISCLIP_SUCCESSFUL {
            get {
                return ResourceManager.GetString("GISCLIP_SUCCESSFUL", resourceCulture);
            }
        }
        
        internal static string GISCOMMAND_E_CREATECATCHBASIN {
            get {
                return ResourceManager.GetString("GISCOMMAND_E_CREATECATCHBASIN", resourceCulture);
            }
        }
        
        internal static string GISCOMMAND_E_CREATEDELINEATIONNODE {
            get {
                return ResourceManager.GetString("GISCOMMAND_E_CREATEDELINEATIONNODE", resourceCulture);
            }
        }
        
        internal static string GISCOMMAND_E_FLOODPLAINANALYSIS {
            get {
                return ResourceManager.GetString("GISCOMMAND_E_FLOODPLAINANALYSIS", resourceCulture);
            }
        }
        
        internal static string GISCOMMAND_FLOODPLAINANALYSIS {
            get {
                return ResourceManager.GetString("GISCOMMAND_FLOODPLAINANALYSIS", resourceCulture);
            }
        }
        
        internal static string GISCOMMAND_W_EXPORTLAYER {
            get {
                return ResourceManager.GetString("GISCOMMAND_W_EXPORTLAYER", resourceCulture);
            }
        }
        
        internal static string GISCOMMANDS_OPERATIONFAILED {
            get {
                return ResourceManager.GetString("GISCOMMANDS_OPERATIONFAILED", resourceCulture);
            }
        }
        
        internal static string GISCOMMANDS_OPERATIONSUCCESSFUL {
            get {
                return ResourceManager.GetString("GISCOMMANDS_OPERATIONSUCCESSFUL", resourceCulture);
            }
        }
        
        internal static string GISFORMULA_W_DELETEFORMULA {
            get {
                return ResourceManager.GetString("GISFORMULA_W_DELETEFORMULA", resourceCulture);
            }
        }
        
        internal static string GISLOOKUPTABLE_E_LAYERS {
            get {
                return ResourceManager.GetString("GISLOOKUPTABLE_E_LAYERS", resourceCulture);
            }
        }
        
        internal static string GISUnits_Centimeters {
            get {
                return ResourceManager.GetString("GISUnits_Centimeters", resourceCulture);
            }
        }
        
        internal static string GISUnits_DecimalDegrees {
            get {
                return ResourceManager.GetString("GISUnits_DecimalDegrees", resourceCulture);
            }
        }
        
        internal static string GISUnits_Decimeters {
            get {
                return ResourceManager.GetString("GISUnits_Decimeters", resourceCulture);
            }
        }
        
        internal static string GISUnits_Feet {
            get {
                return ResourceManager.GetString("GISUnits_Feet", resourceCulture);
            }
        }
        
        internal static string GISUnits_Inches {
            get {
                return ResourceManager.GetString("GISUnits_Inches", resourceCulture);
            }
        }
        
        internal static string GISUnits_Kilometers {
            get {
                return ResourceManager.GetString("GISUnits_Kilometers", resourceCulture);
            }
        }
        
        internal static string GISUnits_Meters {
            get {
                return ResourceManager.GetString("GISUnits_Meters", resourceCulture);
            }
        }
        
        internal static string GISUnits_Miles {
            get {
                return ResourceManager.GetString("GISUnits_Miles", resourceCulture);
            }
        }
        
        internal static string GISUnits_Millimeters {
            get {
                return ResourceManager.GetString("GISUnits_Millimeters", resourceCulture);
            }
        }
        
        internal static string GISUnits_NauticalMiles {
            get {
                return ResourceManager.GetString("GISUnits_NauticalMiles", resourceCulture);
            }
        }
        
        internal static string GISUnits_None {
            get {
                return ResourceManager.GetString("GISUnits_None", resourceCulture);
            }
        }
        
        internal static string GISUnits_Points {
            get {
                return ResourceManager.GetString("GISUnits_Points", resourceCulture);
            }
        }
        
        internal static string GISUnits_Unknown {
            get {
                return ResourceManager.GetString("GISUnits_Unknown", resourceCulture);
            }
        }
        
        internal static string GISUnits_Yards {
            get {
                return ResourceManager.GetString("GISUnits_Yards", resourceCulture);
            }
        }
        
        internal static string GISVIEWMODEL_TITLE {
            get {
                return ResourceManager.GetString("GISVIEWMODEL_TITLE", resourceCulture);
            }
        }
        
        internal static string HYDROGRAPHRESULT_TITLE {
            get {
                return ResourceManager.GetString("HYDROGRAPHRESULT_TITLE", resourceCulture);
            }
        }
        
        internal static string HYDROGRAPHRESULTSVIEWMODEL_TITLE {
            get {
                return ResourceManager.GetString("HYDROGRAPHRESULTSVIEWMODEL_TITLE", resourceCulture);
            }
        }
        
        internal static string HYDROGRAPHRESULTSVIEWMODEL_TITLE_WATERBALANCE {
            get {
                return ResourceManager.GetString("HYDROGRAPHRESULTSVIEWMODEL_TITLE_WATERBALANCE", resourceCulture);
            }
        }
        
        internal static string IMPORTLAYER_E_IMPORTFAILEDCANCELED {
            get {
                return ResourceManager.GetString("IMPORTLAYER_E_IMPORTFAILEDCANCELED", resourceCulture);
            }
        }
        
        internal static string IMPORTLAYER_E_LAYERGEOMETRY {
            get {
                return ResourceManager.GetString("IMPORTLAYER_E_LAYERGEOMETRY", resourceCulture);
            }
        }
        
        internal static string IMPORTLAYER_E_MAPPIPESHAPE {
            get {
                return ResourceManager.GetString("IMPORTLAYER_E_MAPPIPESHAPE", resourceCulture);
            }
        }
        
        internal static string IMPORTLAYER_E_SELECTFILE {
            get {
                return ResourceManager.GetString("IMPORTLAYER_E_SELECTFILE", resourceCulture);
            }
        }
        
        internal static string IMPORTLAYER_E_SELECTLAYER {
            get {
                return ResourceManager.GetString("IMPORTLAYER_E_SELECTLAYER", resourceCulture);
            }
        }
        
        internal static string IMPORTLAYER_IMPORTSUCCESS {
            get {
                return ResourceManager.GetString("IMPORTLAYER_IMPORTSUCCESS", resourceCulture);
            }
        }
        
        internal static string IMPORTLAYER_Q_CLEARMAPPING {
            get {
                return ResourceManager.GetString("IMPORTLAYER_Q_CLEARMAPPING", resourceCulture);
            }
        }
        
        internal static string IMPORTLAYER_Q_IMPORTSUCCESSOPEN {
            get {
                return ResourceManager.GetString("IMPORTLAYER_Q_IMPORTSUCCESSOPEN", resourceCulture);
            }
        }
        
        internal static string IMPORTQUALHYMO_E_ERROR {
            get {
                return ResourceManager.GetString("IMPORTQUALHYMO_E_ERROR", resourceCulture);
            }
        }
        
        internal static string IMPORTQUALHYMO_E_INVALIDFILE {
            get {
                return ResourceManager.GetString("IMPORTQUALHYMO_E_INVALIDFILE", resourceCulture);
            }
        }
        
        internal static string IMPORTQUALHYMO_E_INVALIDQUALHYMOFILE {
            get {
                return ResourceManager.GetString("IMPORTQUALHYMO_E_INVALIDQUALHYMOFILE", resourceCulture);
            }
        }
        
        internal static string IMPORTQUALHYMO_E_NOQUALHYMOFILE {
            get {
                return ResourceManager.GetString("IMPORTQUALHYMO_E_NOQUALHYMOFILE", resourceCulture);
            }
        }
        
        internal static string IMPORTQUALHYMO_E_PARSINGFILE {
            get {
                return ResourceManager.GetString("IMPORTQUALHYMO_E_PARSINGFILE", resourceCulture);
            }
        }
        
        internal static string IMPORTQUALHYMO_TITLE {
            get {
                return ResourceManager.GetString("IMPORTQUALHYMO_TITLE", resourceCulture);
            }
        }
        
        internal static string INPUTFILEEDIT_E_EXPORT {
            get {
                return ResourceManager.GetString("INPUTFILEEDIT_E_EXPORT", resourceCulture);
            }
        }
        
        internal static string INPUTFILEEDIT_GRAPHXTITLE {
            get {
                return ResourceManager.GetString("INPUTFILEEDIT_GRAPHXTITLE", resourceCulture);
            }
        }
        
        internal static string INPUTFILEEDIT_RAIN_GRAPHYTITLE {
            get {
                return ResourceManager.GetString("INPUTFILEEDIT_RAIN_GRAPHYTITLE", resourceCulture);
            }
        }
        
        internal static string INPUTFILEEDIT_RAINFALL_DELETE {
            get {
                return ResourceManager.GetString("INPUTFILEEDIT_RAINFALL_DELETE", resourceCulture);
            }
        }
        
        internal static string INPUTFILEEDIT_RAINFALL_OPENFILE {
            get {
                return ResourceManager.GetString("INPUTFILEEDIT_RAINFALL_OPENFILE", resourceCulture);
            }
        }
        
        internal static string INPUTFILEEDIT_RAINFALLTITLE {
            get {
                return ResourceManager.GetString("INPUTFILEEDIT_RAINFALLTITLE", resourceCulture);
            }
        }
        
        internal static string INPUTFILEEDIT_TEMPERATURE_DELETE {
            get {
                return ResourceManager.GetString("INPUTFILEEDIT_TEMPERATURE_DELETE", resourceCulture);
            }
        }
        
        internal static string INPUTFILEEDIT_TEMPERATURE_GRAPHYTITLE {
            get {
                return ResourceManager.GetString("INPUTFILEEDIT_TEMPERATURE_GRAPHYTITLE", resourceCulture);
            }
        }
        
        internal static string INPUTFILEEDIT_TEMPERATURE_OPENFILE {
            get {
                return ResourceManager.GetString("INPUTFILEEDIT_TEMPERATURE_OPENFILE", resourceCulture);
            }
        }
        
        internal static string INPUTFILEEDIT_TEMPERATURETITLE {
            get {
                return ResourceManager.GetString("INPUTFILEEDIT_TEMPERATURETITLE", resourceCulture);
            }
        }
        
        internal static string INTERPOLATECROSSSECTION_E_FIELD {
            get {
                return ResourceManager.GetString("INTERPOLATECROSSSECTION_E_FIELD", resourceCulture);
            }
        }
        
        internal static string INTERPOLATECROSSSECTION_E_LAYER {
            get {
                return ResourceManager.GetString("INTERPOLATECROSSSECTION_E_LAYER", resourceCulture);
            }
        }
        
        internal static string INTERPOLATECROSSSECTION_E_SELECTCROSSECTION {
            get {
                return ResourceManager.GetString("INTERPOLATECROSSSECTION_E_SELECTCROSSECTION", resourceCulture);
            }
        }
        
        internal static string INTERPOLATECROSSSECTION_E_SELECTPOINTSCROSSECTION {
            get {
                return ResourceManager.GetString("INTERPOLATECROSSSECTION_E_SELECTPOINTSCROSSECTION", resourceCulture);
            }
        }
        
        internal static string INTERPOLATETORASTER_E_CELLSIZE {
            get {
                return ResourceManager.GetString("INTERPOLATETORASTER_E_CELLSIZE", resourceCulture);
            }
        }
        
        internal static string INTERPOLATETORASTER_E_ERROR {
            get {
                return ResourceManager.GetString("INTERPOLATETORASTER_E_ERROR", resourceCulture);
            }
        }
        
        internal static string INTERPOLATETORASTER_SUCCESSFUL {
            get {
                return ResourceManager.GetString("INTERPOLATETORASTER_SUCCESSFUL", resourceCulture);
            }
        }
        
        internal static string LAYERFIELDSELECTION_E_SELECTEDLAYER {
            get {
                return ResourceManager.GetString("LAYERFIELDSELECTION_E_SELECTEDLAYER", resourceCulture);
            }
        }
        
        internal static string LAYERFIELDSELECTION_E_SELECTFIELD {
            get {
                return ResourceManager.GetString("LAYERFIELDSELECTION_E_SELECTFIELD", resourceCulture);
            }
        }
        
        internal static string LEADFEATURE_TITLE {
            get {
                return ResourceManager.GetString("LEADFEATURE_TITLE", resourceCulture);
            }
        }
        
        internal static string LICENSING_E_SAVE {
            get {
                return ResourceManager.GetString("LICENSING_E_SAVE", resourceCulture);
            }
        }
        
        internal static string LIDARFILTERING_E_PROCESSFAILED {
            get {
                return ResourceManager.GetString("LIDARFILTERING_E_PROCESSFAILED", resourceCulture);
            }
        }
        
        internal static string LIDARFILTERING_I_PROCESSSUCESSFUL {
            get {
                return ResourceManager.GetString("LIDARFILTERING_I_PROCESSSUCESSFUL", resourceCulture);
            }
        }
        
        internal static string MAJORNODEMERGE_E_MERGECONNECTEDNODE {
            get {
                return ResourceManager.GetString("MAJORNODEMERGE_E_MERGECONNECTEDNODE", resourceCulture);
            }
        }
        
        internal static string MAJORNODEMERGE_E_MERGEPARENTREQUIRED {
            get {
                return ResourceManager.GetString("MAJORNODEMERGE_E_MERGEPARENTREQUIRED", resourceCulture);
            }
        }
        
        internal static string MAJORNODEMERGE_E_MERGESELECTMAJORNODES {
            get {
                return ResourceManager.GetString("MAJORNODEMERGE_E_MERGESELECTMAJORNODES", resourceCulture);
            }
        }
        
        internal static string MANHOLEDEPTH_E_SAVE {
            get {
                return ResourceManager.GetString("MANHOLEDEPTH_E_SAVE", resourceCulture);
            }
        }
        
        internal static string MAPDATA_E_MAPPABLEPROPERTIES {
            get {
                return ResourceManager.GetString("MAPDATA_E_MAPPABLEPROPERTIES", resourceCulture);
            }
        }
        
        internal static string MAPDATA_Q_OVERWRITEGLYPHS {
            get {
                return ResourceManager.GetString("MAPDATA_Q_OVERWRITEGLYPHS", resourceCulture);
            }
        }
        
        internal static string MAPDATA_RESULTS {
            get {
                return ResourceManager.GetString("MAPDATA_RESULTS", resourceCulture);
            }
        }
        
        internal static string MICRODRAINAGE_ASSIGNEDSANITARYSTORMGROUNDELEVATION {
            get {
                return ResourceManager.GetString("MICRODRAINAGE_ASSIGNEDSANITARYSTORMGROUNDELEVATION", resourceCulture);
            }
        }
        
        internal static string MICRODRAINAGE_ASSIGNSANITARYSTORMGROUNDELEVATION {
            get {
                return ResourceManager.GetString("MICRODRAINAGE_ASSIGNSANITARYSTORMGROUNDELEVATION", resourceCulture);
            }
        }
        
        internal static string MICRODRAINAGE_E_CATCHMENTALREADYLINKED {
            get {
                return ResourceManager.GetString("MICRODRAINAGE_E_CATCHMENTALREADYLINKED", resourceCulture);
            }
        }
        
        internal static string MICRODRAINAGE_E_CATCHMENTLAYER {
            get {
                return ResourceManager.GetString("MICRODRAINAGE_E_CATCHMENTLAYER", resourceCulture);
            }
        }
        
        internal static string MICRODRAINAGE_E_CONNECTMAJORSANITARYSYSTEM {
            get {
                return ResourceManager.GetString("MICRODRAINAGE_E_CONNECTMAJORSANITARYSYSTEM", resourceCulture);
            }
        }
        
        internal static string MICRODRAINAGE_E_CONNECTMAJORSTORMSYSTEM {
            get {
                return ResourceManager.GetString("MICRODRAINAGE_E_CONNECTMAJORSTORMSYSTEM", resourceCulture);
            }
        }
        
        internal static string MICRODRAINAGE_E_FLOWPATH {
            get {
                return ResourceManager.GetString("MICRODRAINAGE_E_FLOWPATH", resourceCulture);
            }
        }
        
        internal static string MICRODRAINAGE_E_MINORNODELAYER {
            get {
                return ResourceManager.GetString("MICRODRAINAGE_E_MINORNODELAYER", resourceCulture);
            }
        }
        
        internal static string MICRODRAINAGE_E_NOCATCHBASIN {
            get {
                return ResourceManager.GetString("MICRODRAINAGE_E_NOCATCHBASIN", resourceCulture);
            }
        }
        
        internal static string MICRODRAINAGE_E_NODE {
            get {
                return ResourceManager.GetString("MICRODRAINAGE_E_NODE", resourceCulture);
            }
        }
        
        internal static string MICRODRAINAGE_E_REQUIREDEMLAYER {
            get {
                return ResourceManager.GetString("MICRODRAINAGE_E_REQUIREDEMLAYER", resourceCulture);
            }
        }
        
        internal static string MICRODRAINAGE_E_SELECTCATCHMENT {
            get {
                return ResourceManager.GetString("MICRODRAINAGE_E_SELECTCATCHMENT", resourceCulture);
            }
        }
        
        internal static string MICRODRAINAGE_Q_ASSIGNSANITARYSTORMGROUNDELEVATION {
            get {
                return ResourceManager.GetString("MICRODRAINAGE_Q_ASSIGNSANITARYSTORMGROUNDELEVATION", resourceCulture);
            }
        }
        
        internal static string MICRODRAINAGE_Q_RAISESTORAGECURVE {
            get {
                return ResourceManager.GetString("MICRODRAINAGE_Q_RAISESTORAGECURVE", resourceCulture);
            }
        }
        
        internal static string MICRODRAINAGE_Q_UPDATECNNUMBER {
            get {
                return ResourceManager.GetString("MICRODRAINAGE_Q_UPDATECNNUMBER", resourceCulture);
            }
        }
        
        internal static string MICRODRAINAGE_RAISESTORAGECURVE {
            get {
                return ResourceManager.GetString("MICRODRAINAGE_RAISESTORAGECURVE", resourceCulture);
            }
        }
        
        internal static string MICRODRAINAGE_SUCCESS {
            get {
                return ResourceManager.GetString("MICRODRAINAGE_SUCCESS", resourceCulture);
            }
        }
        
        internal static string MICRODRAINAGE_W_REQUIREDEMLAYER {
            get {
                return ResourceManager.GetString("MICRODRAINAGE_W_REQUIREDEMLAYER", resourceCulture);
            }
        }
        
        internal static string MODELVALIDATIONVIEWMODEL_TITLE {
            get {
                return ResourceManager.GetString("MODELVALIDATIONVIEWMODEL_TITLE", resourceCulture);
            }
        }
        
        internal static string MOSAIC_E_MOSAIC {
            get {
                return ResourceManager.GetString("MOSAIC_E_MOSAIC", resourceCulture);
            }
        }
        
        internal static string OBSERVEDVIEWMODEL_TITLE {
            get {
                return ResourceManager.GetString("OBSERVEDVIEWMODEL_TITLE", resourceCulture);
            }
        }
        
        internal static string OPTION_E_BROWSE {
            get {
                return ResourceManager.GetString("OPTION_E_BROWSE", resourceCulture);
            }
        }
        
        internal static string OTT89_SCENARIO_FILE {
            get {
                return ResourceManager.GetString("OTT89_SCENARIO_FILE", resourceCulture);
            }
        }
        
        internal static string PROJECTDEFAULTS_TITLE {
            get {
                return ResourceManager.GetString("PROJECTDEFAULTS_TITLE", resourceCulture);
            }
        }
        
        internal static string PROJECTMANAGER_TIMESERIES {
            get {
                return ResourceManager.GetString("PROJECTMANAGER_TIMESERIES", resourceCulture);
            }
        }
        
        internal static string PROJECTMANAGERVIEWMODEL_DUPLICATESCENARIO {
            get {
                return ResourceManager.GetString("PROJECTMANAGERVIEWMODEL_DUPLICATESCENARIO", resourceCulture);
            }
        }
        
        internal static string PROJECTMANAGERVIEWMODEL_E_CANTDELETERAINGROUP {
            get {
                return ResourceManager.GetString("PROJECTMANAGERVIEWMODEL_E_CANTDELETERAINGROUP", resourceCulture);
            }
        }
        
        internal static string PROJECTMANAGERVIEWMODEL_E_CANTDELETERAINGROUP_STORM {
            get {
                return ResourceManager.GetString("PROJECTMANAGERVIEWMODEL_E_CANTDELETERAINGROUP_STORM", resourceCulture);
            }
        }
        
        internal static string PROJECTMANAGERVIEWMODEL_E_DELETEHYETOGRAPH {
            get {
                return ResourceManager.GetString("PROJECTMANAGERVIEWMODEL_E_DELETEHYETOGRAPH", resourceCulture);
            }
        }
        
        internal static string PROJECTMANAGERVIEWMODEL_E_DELETEHYETOGRAPH_RAINGROUP {
            get {
                return ResourceManager.GetString("PROJECTMANAGERVIEWMODEL_E_DELETEHYETOGRAPH_RAINGROUP", resourceCulture);
            }
        }
        
        internal static string PROJECTMANAGERVIEWMODEL_E_DELETERAINGAUGEGROUP {
            get {
                return ResourceManager.GetString("PROJECTMANAGERVIEWMODEL_E_DELETERAINGAUGEGROUP", resourceCulture);
            }
        }
        
        internal static string PROJECTMANAGERVIEWMODEL_E_DELETEWATERQUALITY {
            get {
                return ResourceManager.GetString("PROJECTMANAGERVIEWMODEL_E_DELETEWATERQUALITY", resourceCulture);
            }
        }
        
        internal static string PROJECTMANAGERVIEWMODEL_E_DELETSCENARIOCOMPARISON {
            get {
                return ResourceManager.GetString("PROJECTMANAGERVIEWMODEL_E_DELETSCENARIOCOMPARISON", resourceCulture);
            }
        }
        
        internal static string PROJECTMANAGERVIEWMODEL_E_DUPLICATESCENARIO {
            get {
                return ResourceManager.GetString("PROJECTMANAGERVIEWMODEL_E_DUPLICATESCENARIO", resourceCulture);
            }
        }
        
        internal static string PROJECTMANAGERVIEWMODEL_TITLE {
            get {
                return ResourceManager.GetString("PROJECTMANAGERVIEWMODEL_TITLE", resourceCulture);
            }
        }
        
        internal static string RADARPROCESSING_E_PROCESSFAILED {
            get {
                return ResourceManager.GetString("RADARPROCESSING_E_PROCESSFAILED", resourceCulture);
            }
        }
        
        internal static string RADARPROCESSING_SUCCESS {
            get {
                return ResourceManager.GetString("RADARPROCESSING_SUCCESS", resourceCulture);
            }
        }
        
        internal static string RAINGAUGEEDITOR_Q_DELETEINPUTFILES {
            get {
                return ResourceManager.GetString("RAINGAUGEEDITOR_Q_DELETEINPUTFILES", resourceCulture);
            }
        }
        
        internal static string RAINGAUGEEDITOR_Q_DELETERAINGAUGE {
            get {
                return ResourceManager.GetString("RAINGAUGEEDITOR_Q_DELETERAINGAUGE", resourceCulture);
            }
        }
        
        internal static string RAINGAUGEEDITOR_Q_EXPORTDRMT {
            get {
                return ResourceManager.GetString("RAINGAUGEEDITOR_Q_EXPORTDRMT", resourceCulture);
            }
        }
        
        internal static string RAINGAUGEEDITOR_W_REMOVEDRMT {
            get {
                return ResourceManager.GetString("RAINGAUGEEDITOR_W_REMOVEDRMT", resourceCulture);
            }
        }
        
        internal static string RAINGAUGEEDITOR_W_REMOVEEXISTINGGAUGES {
            get {
                return ResourceManager.GetString("RAINGAUGEEDITOR_W_REMOVEEXISTINGGAUGES", resourceCulture);
            }
        }
        
        internal static string RAINGROUPEDITOR_TITLE {
            get {
                return ResourceManager.GetString("RAINGROUPEDITOR_TITLE", resourceCulture);
            }
        }
        
        internal static string RASTERCALCULATOR_E_EXPRESSIONEMPTY {
            get {
                return ResourceManager.GetString("RASTERCALCULATOR_E_EXPRESSIONEMPTY", resourceCulture);
            }
        }
        
        internal static string RASTERCORRECTION_E_RUN {
            get {
                return ResourceManager.GetString("RASTERCORRECTION_E_RUN", resourceCulture);
            }
        }
        
        internal static string REMOVELAYER_TITLE {
            get {
                return ResourceManager.GetString("REMOVELAYER_TITLE", resourceCulture);
            }
        }
        
        internal static string REMOVELAYER_W_REMOVELAYER {
            get {
                return ResourceManager.GetString("REMOVELAYER_W_REMOVELAYER", resourceCulture);
            }
        }
        
        internal static string SCENARIOCOMPARISON_SAVEERROR {
            get {
                return ResourceManager.GetString("SCENARIOCOMPARISON_SAVEERROR", resourceCulture);
            }
        }
        
        internal static string SCENARIOCREATE_CREATE {
            get {
                return ResourceManager.GetString("SCENARIOCREATE_CREATE", resourceCulture);
            }
        }
        
        internal static string SCENARIOCREATE_E_NAME {
            get {
                return ResourceManager.GetString("SCENARIOCREATE_E_NAME", resourceCulture);
            }
        }
        
        internal static string SCENARIOCREATE_E_SAVE {
            get {
                return ResourceManager.GetString("SCENARIOCREATE_E_SAVE", resourceCulture);
            }
        }
        
        internal static string SCENARIOCREATE_EDIT {
            get {
                return ResourceManager.GetString("SCENARIOCREATE_EDIT", resourceCulture);
            }
        }
        
        internal static string SCENARIOCREATE_Q_DELETE {
            get {
                return ResourceManager.GetString("SCENARIOCREATE_Q_DELETE", resourceCulture);
            }
        }
        
        internal static string SCENARIOCREATE_Q_DELETE_MULTIPLE {
            get {
                return ResourceManager.GetString("SCENARIOCREATE_Q_DELETE_MULTIPLE", resourceCulture);
            }
        }
        
        internal static string SCENARIOMAIN_DELETE {
            get {
                return ResourceManager.GetString("SCENARIOMAIN_DELETE", resourceCulture);
            }
        }
        
        internal static string SCENARIOMAIN_E_ADDLINK {
            get {
                return ResourceManager.GetString("SCENARIOMAIN_E_ADDLINK", resourceCulture);
            }
        }
        
        internal static string SCENARIOMAIN_E_CREATERAINGAUGE {
            get {
                return ResourceManager.GetString("SCENARIOMAIN_E_CREATERAINGAUGE", resourceCulture);
            }
        }
        
        internal static string SCENARIOMAIN_E_CROSSSECTIONLAYER {
            get {
                return ResourceManager.GetString("SCENARIOMAIN_E_CROSSSECTIONLAYER", resourceCulture);
            }
        }
        
        internal static string SCENARIOMAIN_E_DEMLAYER {
            get {
                return ResourceManager.GetString("SCENARIOMAIN_E_DEMLAYER", resourceCulture);
            }
        }
        
        internal static string SCENARIOMAIN_E_DESELECTCATCHMENTLAYER {
            get {
                return ResourceManager.GetString("SCENARIOMAIN_E_DESELECTCATCHMENTLAYER", resourceCulture);
            }
        }
        
        internal static string SCENARIOMAIN_E_EXPORT {
            get {
                return ResourceManager.GetString("SCENARIOMAIN_E_EXPORT", resourceCulture);
            }
        }
        
        internal static string SCENARIOMAIN_E_EXPORTCOMPLETEWITHERRORS {
            get {
                return ResourceManager.GetString("SCENARIOMAIN_E_EXPORTCOMPLETEWITHERRORS", resourceCulture);
            }
        }
        
        internal static string SCENARIOMAIN_E_EXPORTLAYER {
            get {
                return ResourceManager.GetString("SCENARIOMAIN_E_EXPORTLAYER", resourceCulture);
            }
        }
        
        internal static string SCENARIOMAIN_E_FEATUREDELETE {
            get {
                return ResourceManager.GetString("SCENARIOMAIN_E_FEATUREDELETE", resourceCulture);
            }
        }
        
        internal static string SCENARIOMAIN_E_GENERATESUBCATCHMENT {
            get {
                return ResourceManager.GetString("SCENARIOMAIN_E_GENERATESUBCATCHMENT", resourceCulture);
            }
        }
        
        internal static string SCENARIOMAIN_E_MANHOLELAYER {
            get {
                return ResourceManager.GetString("SCENARIOMAIN_E_MANHOLELAYER", resourceCulture);
            }
        }
        
        internal static string SCENARIOMAIN_E_MOVEFEATURE {
            get {
                return ResourceManager.GetString("SCENARIOMAIN_E_MOVEFEATURE", resourceCulture);
            }
        }
        
        internal static string SCENARIOMAIN_E_SELECTMAJORCHANNELFEATURE {
            get {
                return ResourceManager.GetString("SCENARIOMAIN_E_SELECTMAJORCHANNELFEATURE", resourceCulture);
            }
        }
        
        internal static string SCENARIOMAIN_E_SELECTMANHOLEFEATURE {
            get {
                return ResourceManager.GetString("SCENARIOMAIN_E_SELECTMANHOLEFEATURE", resourceCulture);
            }
        }
        
        internal static string SCENARIOMAIN_E_SELECTPOLYGON {
            get {
                return ResourceManager.GetString("SCENARIOMAIN_E_SELECTPOLYGON", resourceCulture);
            }
        }
        
        internal static string SCENARIOMAIN_E_SELECTSUBCATCHMENT {
            get {
                return ResourceManager.GetString("SCENARIOMAIN_E_SELECTSUBCATCHMENT", resourceCulture);
            }
        }
        
        internal static string SCENARIOMAIN_E_SWMMCONVERTNODE {
            get {
                return ResourceManager.GetString("SCENARIOMAIN_E_SWMMCONVERTNODE", resourceCulture);
            }
        }
        
        internal static string SCENARIOMAIN_EXPORTLAYERSUCCESS {
            get {
                return ResourceManager.GetString("SCENARIOMAIN_EXPORTLAYERSUCCESS", resourceCulture);
            }
        }
        
        internal static string SCENARIOMAIN_EXPORTLAYERTITLE {
            get {
                return ResourceManager.GetString("SCENARIOMAIN_EXPORTLAYERTITLE", resourceCulture);
            }
        }
        
        internal static string SCENARIOMAIN_EXPORTSUCCESSFUL {
            get {
                return ResourceManager.GetString("SCENARIOMAIN_EXPORTSUCCESSFUL", resourceCulture);
            }
        }
        
        internal static string SCENARIOMAIN_MULTIPLEEXPORTSUCCESS {
            get {
                return ResourceManager.GetString("SCENARIOMAIN_MULTIPLEEXPORTSUCCESS", resourceCulture);
            }
        }
        
        internal static string SCENARIOMAIN_Q_DELETEFEATURES {
            get {
                return ResourceManager.GetString("SCENARIOMAIN_Q_DELETEFEATURES", resourceCulture);
            }
        }
        
        internal static string SCENARIOMAIN_SHAPEEXPORT {
            get {
                return ResourceManager.GetString("SCENARIOMAIN_SHAPEEXPORT", resourceCulture);
            }
        }
        
        internal static string SCENARIOMAINVIEWMODEL_E_CUTCATCHMENT {
            get {
                return ResourceManager.GetString("SCENARIOMAINVIEWMODEL_E_CUTCATCHMENT", resourceCulture);
            }
        }
        
        internal static string SCENARIOMAINVIEWMODEL_E_CUTCATCHMENTGEOMETRY {
            get {
                return ResourceManager.GetString("SCENARIOMAINVIEWMODEL_E_CUTCATCHMENTGEOMETRY", resourceCulture);
            }
        }
        
        internal static string SCENARIOMAINVIEWMODEL_E_SWMMPLOTRESULT {
            get {
                return ResourceManager.GetString("SCENARIOMAINVIEWMODEL_E_SWMMPLOTRESULT", resourceCulture);
            }
        }
        
        internal static string SCENARIOMAINVIEWMODEL_E_SYNCGISTREEVIEW {
            get {
                return ResourceManager.GetString("SCENARIOMAINVIEWMODEL_E_SYNCGISTREEVIEW", resourceCulture);
            }
        }
        
        internal static string SCENARIOMAINVIEWMODEL_TITLE_CUTCATCHMENT {
            get {
                return ResourceManager.GetString("SCENARIOMAINVIEWMODEL_TITLE_CUTCATCHMENT", resourceCulture);
            }
        }
        
        internal static string SCENARIOSUMMARYVIEWMODEL_TITLE {
            get {
                return ResourceManager.GetString("SCENARIOSUMMARYVIEWMODEL_TITLE", resourceCulture);
            }
        }
        
        internal static string SHAPEMAPPING_E_UNABLETOMAP {
            get {
                return ResourceManager.GetString("SHAPEMAPPING_E_UNABLETOMAP", resourceCulture);
            }
        }
        
        internal static string SHAPEMAPPING_SUCCESSFUL {
            get {
                return ResourceManager.GetString("SHAPEMAPPING_SUCCESSFUL", resourceCulture);
            }
        }
        
        internal static string SIMULATIONSETUP_E_NOFLOWSELECTED {
            get {
                return ResourceManager.GetString("SIMULATIONSETUP_E_NOFLOWSELECTED", resourceCulture);
            }
        }
        
        internal static string SIMULATIONSETUP_E_NORUNSELECTED {
            get {
                return ResourceManager.GetString("SIMULATIONSETUP_E_NORUNSELECTED", resourceCulture);
            }
        }
        
        internal static string SIMULATIONSETUP_Q_CLEARRESULTS {
            get {
                return ResourceManager.GetString("SIMULATIONSETUP_Q_CLEARRESULTS", resourceCulture);
            }
        }
        
        internal static string SPLITMINORCHANNEL_E_LAYERS {
            get {
                return ResourceManager.GetString("SPLITMINORCHANNEL_E_LAYERS", resourceCulture);
            }
        }
        
        internal static string SPLITMINORCHANNEL_E_SPLIT {
            get {
                return ResourceManager.GetString("SPLITMINORCHANNEL_E_SPLIT", resourceCulture);
            }
        }
        
        internal static string SPLITMINORCHANNEL_TITLE {
            get {
                return ResourceManager.GetString("SPLITMINORCHANNEL_TITLE", resourceCulture);
            }
        }
        
        internal static string TOOLBOXVIEWMODEL_TITLE {
            get {
                return ResourceManager.GetString("TOOLBOXVIEWMODEL_TITLE", resourceCulture);
            }
        }
        
        internal static string TREEVIEWVIEWMODEL_TITLE {
            get {
                return ResourceManager.GetString("TREEVIEWVIEWMODEL_TITLE", resourceCulture);
            }
        }
        
        internal static string UPDATEMAPRESULTS_E_FAILED {
            get {
                return ResourceManager.GetString("UPDATEMAPRESULTS_E_FAILED", resourceCulture);
            }
        }
        
        internal static string UPDATEMAPRESULTS_E_LAYERFIELDREQUIRED {
            get {
                return ResourceManager.GetString("UPDATEMAPRESULTS_E_LAYERFIELDREQUIRED", resourceCulture);
            }
        }
        
        internal static string VH_E_SAVE {
            get {
                return ResourceManager.GetString("VH_E_SAVE", resourceCulture);
            }
        }
        
        internal static string VO2_EXTENSION {
            get {
                return ResourceManager.GetString("VO2_EXTENSION", resourceCulture);
            }
        }
        
        internal static string VO2_PROJECT_FILE {
            get {
                return ResourceManager.GetString("VO2_PROJECT_FILE", resourceCulture);
            }
        }
        
        internal static string VO2_SCENARIO_FILE {
            get {
                return ResourceManager.GetString("VO2_SCENARIO_FILE", resourceCulture);
            }
        }
        
        internal static string VO3 {
            get {
                return ResourceManager.GetString("VO3", resourceCulture);
            }
        }
        
        internal static string VO3_ALL {
            get {
                return ResourceManager.GetString("VO3_ALL", resourceCulture);
            }
        }
        
        internal static string VO3_CONFIG_E_EXPORT {
            get {
                return ResourceManager.GetString("VO3_CONFIG_E_EXPORT", resourceCulture);
            }
        }
        
        internal static string VO3_CONFIG_E_IMPORT {
            get {
                return ResourceManager.GetString("VO3_CONFIG_E_IMPORT", resourceCulture);
            }
        }
        
        internal static string VO3_CONFIG_FILE {
            get {
                return ResourceManager.GetString("VO3_CONFIG_FILE", resourceCulture);
            }
        }
        
        internal static string VO3_DETAIL {
            get {
                return ResourceManager.GetString("VO3_DETAIL", resourceCulture);
            }
        }
        
        internal static string VO3_DONE {
            get {
                return ResourceManager.GetString("VO3_DONE", resourceCulture);
            }
        }
        
        internal static string VO3_DOWNLOADLINK {
            get {
                return ResourceManager.GetString("VO3_DOWNLOADLINK", resourceCulture);
            }
        }
        
        internal static string VO3_E_EXPORT {
            get {
                return ResourceManager.GetString("VO3_E_EXPORT", resourceCulture);
            }
        }
        
        internal static string VO3_E_FIELDS {
            get {
                return ResourceManager.GetString("VO3_E_FIELDS", resourceCulture);
            }
        }
        
        internal static string VO3_E_FIXERRORS {
            get {
                return ResourceManager.GetString("VO3_E_FIXERRORS", resourceCulture);
            }
        }
        
        internal static string VO3_E_IMPORT {
            get {
                return ResourceManager.GetString("VO3_E_IMPORT", resourceCulture);
            }
        }
        
        internal static string VO3_E_INPUTFOLDERREQUIRED {
            get {
                return ResourceManager.GetString("VO3_E_INPUTFOLDERREQUIRED", resourceCulture);
            }
        }
        
        internal static string VO3_E_LAYERFAILED {
            get {
                return ResourceManager.GetString("VO3_E_LAYERFAILED", resourceCulture);
            }
        }
        
        internal static string VO3_E_NORESULTS {
            get {
                return ResourceManager.GetString("VO3_E_NORESULTS", resourceCulture);
            }
        }
        
        internal static string VO3_E_OUTPUTFOLDERREQUIRED {
            get {
                return ResourceManager.GetString("VO3_E_OUTPUTFOLDERREQUIRED", resourceCulture);
            }
        }
        
        internal static string VO3_E_SAVE {
            get {
                return ResourceManager.GetString("VO3_E_SAVE", resourceCulture);
            }
        }
        
        internal static string VO3_E_SAVELICENSE {
            get {
                return ResourceManager.GetString("VO3_E_SAVELICENSE", resourceCulture);
            }
        }
        
        internal static string VO3_EXPORTALLORSELECTED {
            get {
                return ResourceManager.GetString("VO3_EXPORTALLORSELECTED", resourceCulture);
            }
        }
        
        internal static string VO3_EXPORTCANVAS_FILE {
            get {
                return ResourceManager.GetString("VO3_EXPORTCANVAS_FILE", resourceCulture);
            }
        }
        
        internal static string VO3_EXPORTSUCCESSFUL {
            get {
                return ResourceManager.GetString("VO3_EXPORTSUCCESSFUL", resourceCulture);
            }
        }
        
        internal static string VO3_EXTENSION {
            get {
                return ResourceManager.GetString("VO3_EXTENSION", resourceCulture);
            }
        }
        
        internal static string VO3_FORMULA_E_IMPORT {
            get {
                return ResourceManager.GetString("VO3_FORMULA_E_IMPORT", resourceCulture);
            }
        }
        
        internal static string VO3_FORMULA_E_SAVE {
            get {
                return ResourceManager.GetString("VO3_FORMULA_E_SAVE", resourceCulture);
            }
        }
        
        internal static string VO3_FORMULA_FILE {
            get {
                return ResourceManager.GetString("VO3_FORMULA_FILE", resourceCulture);
            }
        }
        
        internal static string VO3_FORMULA_HELP {
            get {
                return ResourceManager.GetString("VO3_FORMULA_HELP", resourceCulture);
            }
        }
        
        internal static string VO3_FORMULA_Q_EDITBEFOREIMPORT {
            get {
                return ResourceManager.GetString("VO3_FORMULA_Q_EDITBEFOREIMPORT", resourceCulture);
            }
        }
        
        internal static string VO3_FORMULA_W_DUPLICATES {
            get {
                return ResourceManager.GetString("VO3_FORMULA_W_DUPLICATES", resourceCulture);
            }
        }
        
        internal static string VO3_FORMULA_W_EMPTY {
            get {
                return ResourceManager.GetString("VO3_FORMULA_W_EMPTY", resourceCulture);
            }
        }
        
        internal static string VO3_FORMULA_W_INCOMPLETE {
            get {
                return ResourceManager.GetString("VO3_FORMULA_W_INCOMPLETE", resourceCulture);
            }
        }
        
        internal static string VO3_FORMULA_W_SCRIPTEDIT {
            get {
                return ResourceManager.GetString("VO3_FORMULA_W_SCRIPTEDIT", resourceCulture);
            }
        }
        
        internal static string VO3_I_LAYERSUCCESS {
            get {
                return ResourceManager.GetString("VO3_I_LAYERSUCCESS", resourceCulture);
            }
        }
        
        internal static string VO3_LANDUSE_SAVE {
            get {
                return ResourceManager.GetString("VO3_LANDUSE_SAVE", resourceCulture);
            }
        }
        
        internal static string VO3_MESSAGE_S_SAVE {
            get {
                return ResourceManager.GetString("VO3_MESSAGE_S_SAVE", resourceCulture);
            }
        }
        
        internal static string VO3_PROJECT_FILE {
            get {
                return ResourceManager.GetString("VO3_PROJECT_FILE", resourceCulture);
            }
        }
        
        internal static string VO3_PROJECT_SAVETITLE {
            get {
                return ResourceManager.GetString("VO3_PROJECT_SAVETITLE", resourceCulture);
            }
        }
        
        internal static string VO3_PROJECT_SWMMINPUTFILE {
            get {
                return ResourceManager.GetString("VO3_PROJECT_SWMMINPUTFILE", resourceCulture);
            }
        }
        
        internal static string VO3_Q_CANCEL {
            get {
                return ResourceManager.GetString("VO3_Q_CANCEL", resourceCulture);
            }
        }
        
        internal static string VO3_Q_CONFIRMCLOSE {
            get {
                return ResourceManager.GetString("VO3_Q_CONFIRMCLOSE", resourceCulture);
            }
        }
        
        internal static string VO3_Q_DELETEITEM {
            get {
                return ResourceManager.GetString("VO3_Q_DELETEITEM", resourceCulture);
            }
        }
        
        internal static string VO3_Q_DELETESTORM {
            get {
                return ResourceManager.GetString("VO3_Q_DELETESTORM", resourceCulture);
            }
        }
        
        internal static string VO3_ROUTERESERVOIR_SIMULATEDOVERFLOW {
            get {
                return ResourceManager.GetString("VO3_ROUTERESERVOIR_SIMULATEDOVERFLOW", resourceCulture);
            }
        }
        
        internal static string VO3_S_SAVE {
            get {
                return ResourceManager.GetString("VO3_S_SAVE", resourceCulture);
            }
        }
        
        internal static string VO3_SAVE {
            get {
                return ResourceManager.GetString("VO3_SAVE", resourceCulture);
            }
        }
        
        internal static string VO3_SUMMARY {
            get {
                return ResourceManager.GetString("VO3_SUMMARY", resourceCulture);
            }
        }
        
        internal static string VO3_TITLE_IMPORT {
            get {
                return ResourceManager.GetString("VO3_TITLE_IMPORT", resourceCulture);
            }
        }
        
        internal static string VO3_TITLE_WARNING {
            get {
                return ResourceManager.GetString("VO3_TITLE_WARNING", resourceCulture);
            }
        }
        
        internal static string VO3_UNITS_CELSIUS {
            get {
                return ResourceManager.GetString("VO3_UNITS_CELSIUS", resourceCulture);
            }
        }
        
        internal static string VO3_UNITS_FAHRENHEIT {
            get {
                return ResourceManager.GetString("VO3_UNITS_FAHRENHEIT", resourceCulture);
            }
        }
        
        internal static string VO3_UNITS_INHR {
            get {
                return ResourceManager.GetString("VO3_UNITS_INHR", resourceCulture);
            }
        }
        
        internal static string VO3_UNITS_MMHR {
            get {
                return ResourceManager.GetString("VO3_UNITS_MMHR", resourceCulture);
            }
        }
        
        internal static string VO3_UNITS_RATE {
            get {
                return ResourceManager.GetString("VO3_UNITS_RATE", resourceCulture);
            }
        }
        
        internal static string VO3_UNITS_TIME {
            get {
                return ResourceManager.GetString("VO3_UNITS_TIME", resourceCulture);
            }
        }
        
        internal static string VO3_VARIABLE_FILE {
            get {
                return ResourceManager.GetString("VO3_VARIABLE_FILE", resourceCulture);
            }
        }
        
        internal static string VO3_VARIABLE_W_DUPLICATES {
            get {
                return ResourceManager.GetString("VO3_VARIABLE_W_DUPLICATES", resourceCulture);
            }
        }
        
        internal static string VO3_VARIABLE_W_EMPTY {
            get {
                return ResourceManager.GetString("VO3_VARIABLE_W_EMPTY", resourceCulture);
            }
        }
        
        internal static string VO3_WATERQUALITY_E_ADDING {
            get {
                return ResourceManager.GetString("VO3_WATERQUALITY_E_ADDING", resourceCulture);
            }
        }
        
        internal static string VO3_WATERQUALITY_TITLE {
            get {
                return ResourceManager.GetString("VO3_WATERQUALITY_TITLE", resourceCulture);
            }
        }
        
        internal static string VO3MAIN_E_EXPORTSCENARIO {
            get {
                return ResourceManager.GetString("VO3MAIN_E_EXPORTSCENARIO", resourceCulture);
            }
        }
        
        internal static string VO3MAIN_E_EXPORTSCENARIOADDCHILD {
            get {
                return ResourceManager.GetString("VO3MAIN_E_EXPORTSCENARIOADDCHILD", resourceCulture);
            }
        }
        
        internal static string VO3MAIN_E_IMPORTSCENARIO {
            get {
                return ResourceManager.GetString("VO3MAIN_E_IMPORTSCENARIO", resourceCulture);
            }
        }
        
        internal static string VO3MAIN_E_IMPORTVO2SCENARIOTYPE {
            get {
                return ResourceManager.GetString("VO3MAIN_E_IMPORTVO2SCENARIOTYPE", resourceCulture);
            }
        }
        
        internal static string VO3MAIN_E_IMPORTVO3SCENARIO {
            get {
                return ResourceManager.GetString("VO3MAIN_E_IMPORTVO3SCENARIO", resourceCulture);
            }
        }
        
        internal static string VO3MAIN_E_NODATA {
            get {
                return ResourceManager.GetString("VO3MAIN_E_NODATA", resourceCulture);
            }
        }
        
        internal static string VO3MAIN_E_NORUNSELECTED {
            get {
                return ResourceManager.GetString("VO3MAIN_E_NORUNSELECTED", resourceCulture);
            }
        }
        
        internal static string VO3MAIN_E_OPENOTTHYMONOLICENSE {
            get {
                return ResourceManager.GetString("VO3MAIN_E_OPENOTTHYMONOLICENSE", resourceCulture);
            }
        }
        
        internal static string VO3MAIN_E_OPENQUALHYMONOLICENSE {
            get {
                return ResourceManager.GetString("VO3MAIN_E_OPENQUALHYMONOLICENSE", resourceCulture);
            }
        }
        
        internal static string VO3MAIN_E_OPENSWMMNOLICENSE {
            get {
                return ResourceManager.GetString("VO3MAIN_E_OPENSWMMNOLICENSE", resourceCulture);
            }
        }
        
        internal static string VO3MAIN_E_RUN {
            get {
                return ResourceManager.GetString("VO3MAIN_E_RUN", resourceCulture);
            }
        }
        
        internal static string VO3MAIN_E_RUNERROR {
            get {
                return ResourceManager.GetString("VO3MAIN_E_RUNERROR", resourceCulture);
            }
        }
        
        internal static string VO3MAIN_E_SELECTGLYPHS {
            get {
                return ResourceManager.GetString("VO3MAIN_E_SELECTGLYPHS", resourceCulture);
            }
        }
        
        internal static string VO3MAIN_E_SELECTITEM {
            get {
                return ResourceManager.GetString("VO3MAIN_E_SELECTITEM", resourceCulture);
            }
        }
        
        internal static string VO3MAIN_EXPORTSUCCESSFUL {
            get {
                return ResourceManager.GetString("VO3MAIN_EXPORTSUCCESSFUL", resourceCulture);
            }
        }
        
        internal static string VO3MAIN_I_RUNSUCCESS {
            get {
                return ResourceManager.GetString("VO3MAIN_I_RUNSUCCESS", resourceCulture);
            }
        }
        
        internal static string VO3MAIN_INPUTPARAMTERS {
            get {
                return ResourceManager.GetString("VO3MAIN_INPUTPARAMTERS", resourceCulture);
            }
        }
        
        internal static string VO3MAIN_OUTPUTRESULTS {
            get {
                return ResourceManager.GetString("VO3MAIN_OUTPUTRESULTS", resourceCulture);
            }
        }
        
        internal static string VO3MAIN_Q_CONFIRMNEW {
            get {
                return ResourceManager.GetString("VO3MAIN_Q_CONFIRMNEW", resourceCulture);
            }
        }
        
        internal static string VO3MAIN_SWMMSIMULATION {
            get {
                return ResourceManager.GetString("VO3MAIN_SWMMSIMULATION", resourceCulture);
            }
        }
        
        internal static string VO3MAIN_VO3 {
            get {
                return ResourceManager.GetString("VO3MAIN_VO3", resourceCulture);
            }
        }
        
        internal static string WATERQUALITY_WEBAPI_ADDRESS {
            get {
                return ResourceManager.GetString("WATERQUALITY_WEBAPI_ADDRESS", resourceCulture);
            }
        }
        
        internal static string WATERQUALITYRESULTSVIEWMODEL_TITLE {
            get {
                return ResourceManager.GetString("WATERQUALITYRESULTSVIEWMODEL_TITLE", resourceCulture);
            }
        }
    }
}
