/*
 * Imports hydrology scenarios from two older formats into Scenario objects. ReadProject and
 * ReadScenario handle a binary scenario file. Its blocks are decoded by ReadBlock using a
 * field-type table that LoadVO2InputFormat reads from a text file beside the executable.
 * Reflection then copies the fields onto glyphs and storms, and the sibling .mdr symbol file
 * supplies positions and links. ReadOtthymo89 handles a line-oriented command file. Lines are
 * gathered into a RecStruct until a "*:" marker, a new command or an annotation line closes it,
 * and then FinishOneCommand builds a storm or glyph. Static fields _dataType, _previousStorm and
 * _stormMapping carry state across calls, and each entry point resets only the ones it uses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ThirdParty.Logger;
using VO3.BusinessObjects.Data;
using VO3.BusinessObjects.Otthymo.Operation;
using VO3.BusinessObjects.Otthymo.Route;
using VO3.BusinessObjects.Otthymo.Utility;
using VO3.BusinessObjects.Schema;
using VO3.MetaDrawHelper;

namespace VO3.BusinessObjects.Otthymo
{
    /// <summary>
    /// All members are static, and the three public methods are the only entry points. Between
    /// calls they share the lookup table and storm state kept in the static fields below.
    /// </summary>
    public static class Import
    {
        #region VO2 File Read

        /// <summary>
        /// Maps the trimmed first column of vocss.dat to its type row. It is filled lazily by
        /// LoadVO2InputFormat and set back to null in ReadProject's finally block, so the next
        /// project import reloads the file. ReadBlock indexes it directly, so a field name missing
        /// from the table throws KeyNotFoundException, which ends the whole ReadScenario call.
        /// </summary>
        private static Dictionary<string, VO2DataType> _dataType;

        /// <summary>
        /// One row of the type table. dataType decides how many bytes ReadBlock consumes for a
        /// field, and propertyName replaces the on-disk field name in every FieldData built from
        /// that row.
        /// </summary>
        private struct VO2DataType
        {
            public FldType dataType;
            public ContType bctn;
            /// <summary>
            /// Becomes FieldData.fieldname. GenerateGlyph and AddStorm compare it with upper-case
            /// literals such as "LGI" or "SDT", and lower-case it for reflection lookups.
            /// </summary>
            public String propertyName;
            public Int32 decimalPlaces;
        }

        /// <summary>
        /// One decoded block from the binary file. name chooses the glyph or storm kind, number
        /// becomes the glyph id string passed to GlyphFactory, the four labels form the display
        /// name, and blockData holds the keyed field groups.
        /// </summary>
        private struct ObjectData
        {
            public String name;
            public String alph;
            public int number;
            public int index;
            public int status;
            /// <summary>
            /// Labels keep their raw 16 characters, padding included, so every caller trims them
            /// before testing for emptiness.
            /// </summary>
            public String label1;
            public String label2;
            public String label3;
            public String label4;
            public List<BlockData> blockData;
        }

        /// <summary>
        /// A keyed group of fields inside a block. The trimmed two-letter key, such as "RA", "RS",
        /// "DE", "QI", "DS", "LO", "TI" or "HY", is what GenerateGlyph and AddStorm dispatch on.
        /// </summary>
        private struct BlockData
        {
            public String keyName;
            public String key;
            public int cardindex;
            public int caardstatus;
            /// <summary>
            /// Order is significant: table-like keys are read in pairs, with even indexes as the
            /// first column and odd indexes as the second.
            /// </summary>
            public List<FieldData> values;
        }

        /// <summary>
        /// One decoded field. The boxed type of Value follows fieldType: a trimmed string, a float,
        /// a double widened from Int32, a short, or null for ftUNKNOWN and ftNR.
        /// </summary>
        private struct FieldData
        {
            public String fieldname;
            public FldType fieldType;
            public object Value;
        }

        /// <summary>
        /// The second column of vocss.dat is parsed into this enum. Enum.Parse accepts either a
        /// member name or its number, so ftNR keeps the explicit value 11 to match numeric entries.
        /// </summary>
        private enum FldType
        {
            ftUNKNOWN, ftSTRING, ftSINGLE, ftLONG, ftINTEGER, ftNR = 11
        };

        private enum ContType
        {
            stEditText = 1, stStaticText = 2, stListBox = 3, stFurther = 4, stDynamicText = 5, stBlockKey = 6, stNotAnum = 7, stAnum = 8, stNR = 11
        };

        /// <summary>
        /// Reads the table once and does nothing while _dataType is non-null. Each line has its
        /// quotes stripped and is split on commas with empty entries dropped. Column 0 is the key,
        /// column 1 the type, column 3 the decimal places and column 5 the property name. Because
        /// empty entries are removed, a blank column shifts every later index. A repeated key makes
        /// Dictionary.Add throw.
        /// </summary>
        private static void LoadVO2InputFormat()
        {
            if (_dataType == null)
            {
                _dataType = new Dictionary<string, VO2DataType>();
                String line;
                TextReader tr = new StreamReader(Application.StartupPath + Path.DirectorySeparatorChar + "VO2" + Path.DirectorySeparatorChar + "vocss.dat");
                while ((line = tr.ReadLine()) != null)
                {
                    // For example, "SDT", 2, 1, 2, 0, "SDT" splits into SDT, 2, 1, 2, 0, SDT after
                    // trimming. That gives key "SDT", type ftSINGLE, 2 decimal places and property
                    // "SDT".
                    String[] values = line.Replace("\"", string.Empty).Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    _dataType.Add(values[0].Trim(), new VO2DataType()
                        {
                            dataType = (FldType)Enum.Parse(typeof (FldType), values[1].Trim()),
                            bctn = (ContType)Enum.Parse(typeof(ContType), values[1].Trim()),
                            decimalPlaces = Convert.ToInt32(values[3].Trim()),
                            propertyName = values[5].Trim()
                        });
                }
            }
        }

        /// <summary>
        /// Applies the correction records that follow the glyph section. Each record is a 16-char
        /// key, an Int16 id and a Single value. The key picks the target: storm coefficients for
        /// CHSA/CHSB, or hydrograph properties looked up by hydrograph number for N, SLGI and the
        /// CN variants. Reading stops at end of stream or at the "ModifyStorm" key.
        /// </summary>
        private static void LoadInfoOnCorrectReal(BinaryReader reader, Scenario scenario, List<RainGroup> raingroups)
        {
            String keyName;
            long stop = reader.BaseStream.Length;

            int id;
            int previousId = 0;
            // The first 16 characters after the glyph section are read and discarded before the
            // first record.
            keyName = new String(reader.ReadChars(16));
            while (reader.BaseStream.Position < stop)
            {
                keyName = new String(reader.ReadChars(16)).Trim();

                // The marker key is consumed here, which leaves the stream at the Int32
                // modify-storm count that ReadScenario reads next.
                if (keyName == "ModifyStorm")
                    break;
                id = reader.ReadInt16();
                Decimal mc;
                // Every correction value is stored on disk as a Single and widened to decimal
                // before it is assigned.
                mc = Convert.ToDecimal(reader.ReadSingle());

                if (id != previousId)
                {
                    previousId = id;
                }

                try
                {
                    // The id packs rain group and storm position together. For example, id 23
                    // gives rainIndex (22 % 10) = 2 and stormIndex (22 / 10) = 2, the third storm
                    // of the third rain group. This matches how ReadScenario distributes storms
                    // with i % 10 and i / 10.
                    var rainIndex = (id - 1) % 10;
                    var stormIndex = (id - 1) / 10;

                    // s is null when either index is out of range or the storm is not a
                    // StormOtthymo. The continue statements below then skip to the next record
                    // without setting anything.
                    var s = rainIndex < raingroups.Count && stormIndex < raingroups[rainIndex].Storms.Count ? raingroups[rainIndex].Storms[stormIndex] as StormOtthymo : null;
                    switch (keyName.ToUpper())
                    {
                        case "CHSA":
                            if (s == null)
                                continue;
                            s.A = mc;
                            break;
                        case "CHSB":
                            if (s == null)
                                continue;
                            s.B = mc;
                            break;
                        case "N":
                            // N applies only to NasHyd glyphs. The as-cast yields null for any
                            // other glyph kind, so those records are skipped.
                            var hg = scenario.GetGlyphByHydroGraphNumber(id) as HydroGraph.NasHyd;
                            if (hg == null)
                                continue;
                            hg.N = mc;
                            break;
                        case "SLGI":
                            var lg = scenario.GetGlyphByHydroGraphNumber(id) as HydroGraph.StandHyd;
                            if (lg == null)
                                continue;
                            lg.Lgi = mc;
                            break;
                        // All four CN keys are treated alike. The same value is tried on a
                        // StandHyd (through its LossMethod), then a NasHyd, WilHyd and ScsHyd. The
                        // first type that matches receives it, and if none match the value is
                        // dropped.
                        case "CN":
                        case "CNC":
                        case "CNWI":
                        case "CNSC":
                            var sca = scenario.GetGlyphByHydroGraphNumber(id) as HydroGraph.StandHyd;
                            if (sca != null)
                                sca.LossMethod.Cn = mc;
                            else
                            {
                                var nash = scenario.GetGlyphByHydroGraphNumber(id) as HydroGraph.NasHyd;
                                if (nash != null)
                                    nash.Cn = mc;
                                else
                                {
                                    var wil = scenario.GetGlyphByHydroGraphNumber(id) as HydroGraph.WilHyd;
                                    if (wil != null)
                                        wil.Cn = mc;
                                    else
                                    {
                                        var sc = scenario.GetGlyphByHydroGraphNumber(id) as HydroGraph.ScsHyd;
                                        if (sc != null)
                                            sc.Cn = mc;
                                    }
                                }
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // A failure on one record is only logged. The loop then reads the next record,
                    // so one bad record does not stop the rest.
                    Logger.Log.Debug(ex);
                }
            }

        }

        /// <summary>
        /// Decodes one block in this order. First come name and alph (16 chars each), then Int16
        /// number, index and status, one Int16 that is skipped, four 16-char labels and an Int32
        /// key count. Each key has a 2-char keyName, a 16-char key, an Int16 card index, an Int32
        /// status and an Int32 field count. Each field is a 16-char name followed by a value whose
        /// width comes from _dataType, not from the file.
        /// </summary>
        private static ObjectData ReadBlock(BinaryReader reader)
        {
            var output = new ObjectData();
            output.blockData = new List<BlockData>();

            output.name = new string(reader.ReadChars(16)).Trim();
            output.alph= new string(reader.ReadChars(16)).Trim();
            output.number = reader.ReadInt16();
            output.index = reader.ReadInt16();
            output.status = reader.ReadInt16();

            // This Int16 has no field to go into, but it must still be consumed so that the labels
            // start at the right offset.
            reader.ReadInt16();

            output.label1 = new string(reader.ReadChars(16));
            output.label2 = new string(reader.ReadChars(16));
            output.label3 = new string(reader.ReadChars(16));
            output.label4 = new string(reader.ReadChars(16));

            var totalOtkeys = reader.ReadInt32();

            for (int n= 0; n<totalOtkeys; n++)
            {
                var blockData = new BlockData();

                blockData.keyName = new string(reader.ReadChars(2));
                blockData.key = new string(reader.ReadChars(16)).Trim();
                blockData.cardindex = reader.ReadInt16();
                blockData.caardstatus = reader.ReadInt32();
                blockData.values = new List<FieldData>();

                var totalOtInfos = reader.ReadInt32();

                for (var i = 0; i < totalOtInfos; i++)
                {
                    int Slen;
                    object value = null;

                    var fieldName = new string(reader.ReadChars(16)).Trim();

                    // ftUNKNOWN and ftNR read no bytes and leave Value null. Such a field still
                    // occupies a slot in the values list, which shifts the pair indexes used by
                    // table keys.
                    switch (_dataType[fieldName].dataType)
                    {
                        case FldType.ftUNKNOWN:
                            break;
                        case FldType.ftSTRING:
                            // Three Int16 values are read and only the last one is kept as the
                            // character count. For example, a final value of 5 reads the next 5
                            // characters and then trims them.
                            Slen = reader.ReadInt16();
                            Slen = reader.ReadInt16();
                            Slen = reader.ReadInt16();
                            value = new String(reader.ReadChars(Slen)).Trim();
                            break;
                        case FldType.ftSINGLE:
                            value = reader.ReadSingle();
                            break;
                        case FldType.ftLONG:
                            // Int32 values are widened to double, so later Convert calls see a
                            // double rather than an int.
                            value = Convert.ToDouble(reader.ReadInt32());
                            break;
                        case FldType.ftINTEGER:
                            value = reader.ReadInt16();
                            break;
                        case FldType.ftNR:
                            break;
                    }
                    // The stored fieldname is the table's propertyName, and the raw 16-char name
                    // from the file is not kept.
                    blockData.values.Add(new FieldData()
                    {
                        fieldType = _dataType[fieldName].dataType,
                        Value = value,
                        fieldname = _dataType[fieldName].propertyName
                    });
                }

                output.blockData.Add(blockData);
            }

            return output;
        }

        /// <summary>
        /// Maps lower-cased public property names to their PropertyInfo so that table names can be
        /// matched without regard to case. When two properties share a name ignoring case, the
        /// first one returned by GetProperties wins.
        /// </summary>
        private static Dictionary<String, PropertyInfo> GenerateProperties(Object value)
        {
            var output = new Dictionary<string, System.Reflection.PropertyInfo>();
            foreach (var i in value.GetType().GetProperties())
            {
                if (!output.ContainsKey(i.Name.ToLower()))
                {
                    output.Add(i.Name.ToLower(), i);
                }
            }
            return output;
        }

        /// <summary>
        /// Writes a value only when the property is Decimal, Int32 or an enum, converting through
        /// Convert, and returns whether it did. For example, a Single 2.5 sent to an Int32 property
        /// becomes 2, because Convert.ToInt32 rounds half to even. Nullable properties do not match
        /// these type checks and return false. propertyName must already be lower case to match the
        /// keys built by GenerateProperties.
        /// </summary>
        private static bool SetValue(Dictionary<String, PropertyInfo> properties, String propertyName, object source, Object value)
        {
            bool output = false;
            if (properties.ContainsKey(propertyName))
            {
                if (typeof (Decimal) == properties[propertyName].PropertyType)
                {
                    properties[propertyName].SetValue(source, Convert.ToDecimal(value), null);
                    output = true;
                }
                else if (typeof (Int32) == properties[propertyName].PropertyType || properties[propertyName].PropertyType.BaseType == typeof(Enum))
                {
                    properties[propertyName].SetValue(source, Convert.ToInt32(value), null);
                    output = true;
                }
            }
            return output;
        }

        /// <summary>
        /// Builds a glyph from a block. The upper-cased block name is mapped to a type,
        /// GlyphFactory creates the instance, the name is composed from the labels, and the key
        /// groups are walked. Table keys fill lists, while other fields go to special cases or to
        /// SetValue by reflection. An exception is logged and whatever was built so far is
        /// returned. That is null if creation itself failed, and ReadScenario skips null results.
        /// </summary>
        private static Glyph GenerateGlyph(ObjectData data, Scenario scenario, String scePath)
        {
            String objectName = data.name.Trim().ToUpper();
            Glyph output = null;

            bool bSetLgi = false;

            try
            {
                // A name not listed here is passed to Type.GetType unchanged, so it must already
                // be a type name that can be resolved.
                switch (objectName)
                {
                    case "STANDHYD":
                        objectName = typeof (HydroGraph.StandHyd).AssemblyQualifiedName;
                        break;
                    case "WILHYD":
                        objectName = typeof (HydroGraph.WilHyd).AssemblyQualifiedName;
                        break;
                    case "SCSHYD":
                        objectName = typeof (HydroGraph.ScsHyd).AssemblyQualifiedName;
                        break;
                    case "NASHYD":
                        objectName = typeof (HydroGraph.NasHyd).AssemblyQualifiedName;
                        break;
                    case "ROUTECHANNEL":
                        objectName = typeof (RouteChannel).AssemblyQualifiedName;
                        break;
                    case "MUSKINGUM-CUNGE":
                        objectName = typeof (MuskingumCunge).AssemblyQualifiedName;
                        break;
                    case "ROUTEPIPE":
                        objectName = typeof (RoutePipe).AssemblyQualifiedName;
                        break;
                    case "ROUTERESERVOIR":
                        objectName = typeof (RouteReservoir).AssemblyQualifiedName;
                        break;
                    case "ADDHYD":
                        objectName = typeof (AddHyd).AssemblyQualifiedName;
                        break;
                    case "SHIFTHYD":
                        objectName = typeof (ShiftHyd).AssemblyQualifiedName;
                        break;
                    case "DIVERTHYD":
                        objectName = typeof(DivertHyd).AssemblyQualifiedName;
                        break;
                    case "DUHYD":
                        objectName = typeof (DuHyd).AssemblyQualifiedName;
                        break;
                    case "READHYD":
                        objectName = typeof(ReadHyd).AssemblyQualifiedName;
                        break;
                    case "STOREHYD":
                        objectName = typeof (StoreHyd).AssemblyQualifiedName;
                        break;
                }

                output = GlyphFactory.CreateGlyphInstance(Type.GetType(objectName), data.number.ToString());

                String glyphName = string.Empty;
                // Labels containing "__" are ignored. For example, labels "Pond", "__", "North"
                // and "" give "Pond North". If label1 is skipped the result starts with a space,
                // which the Trim below removes.
                if (!string.IsNullOrEmpty(data.label1.Trim()) && data.label1.IndexOf("__")==-1)
                {
                    glyphName = data.label1.Trim();
                }
                if (!string.IsNullOrEmpty(data.label2.Trim()) && data.label2.IndexOf("__") == -1)
                {
                    glyphName = glyphName + " " + data.label2.Trim();
                }
                if (!string.IsNullOrEmpty(data.label3.Trim()) && data.label3.IndexOf("__") == -1)
                {
                    glyphName = glyphName + " " + data.label3.Trim();
                }
                if (!string.IsNullOrEmpty(data.label4.Trim()) && data.label4.IndexOf("__") == -1)
                {
                    glyphName = glyphName + " " + data.label4.Trim();
                }

                if (!string.IsNullOrEmpty(glyphName))
                {
                    output.Name = glyphName.Trim();
                }

                // The property map is built once per glyph and reused for every field that falls
                // through to the generic branch.
                var objectProperties = GenerateProperties(output);
                // Remove all DivertFlow
                if (output is DivertHyd)
                    (output as DivertHyd).FlowTable.Clear();

                foreach (var otKey in data.blockData)
                {
                    // HY groups are never applied to the glyph.
                    if (otKey.key == "HY")
                        continue;

                    // Every value in an RA group becomes one RainFall entry on the hydrograph, in
                    // file order.
                    if (otKey.key == "RA" && output is HydroGraph.HydroGraph)
                    {
                        var hg = (output as HydroGraph.HydroGraph);
                        foreach (var fieldData in otKey.values)
                        {
                            hg.Rain.Add(new RainFall() {Rain = Convert.ToDecimal(fieldData.Value) });
                        }
                        continue;
                    }

                    if (output is RouteChannel && otKey.key == "RS")
                    {
                        var routeChannel = (output as RouteChannel);
                        // The table is cleared before it is filled, so when several RS groups
                        // appear only the last survives. Values [0.05, 10, 0.035, 50] produce
                        // segments (0.05, 10) and (0.035, 50). With an odd count, the last value
                        // is dropped by the integer division.
                        routeChannel.RoughnessSegmentTable.Clear();

                        var totalrs = otKey.values.Count / 2;
                        for (int rIndex = 0; rIndex < totalrs; rIndex ++)
                        {
                            routeChannel.RoughnessSegmentTable.Add(new RoughnessSegment()
                                                                       {
                                                                           Rough = Convert.ToDecimal(otKey.values[rIndex * 2].Value),
                                                                           SegmentDistance = Convert.ToDecimal(otKey.values[rIndex*2 + 1].Value)
                                                                       });
                        }

                    }
                    else if (output is RouteChannel && otKey.key == "DE")
                    {
                        var routeChannel = (output as RouteChannel);
                        // Filled the same way as the roughness table: cleared first, then pairs of
                        // distance and elevation. An odd trailing value is ignored.
                        routeChannel.DistanceElevationTable.Clear();

                        var totalde = otKey.values.Count / 2;
                        for (int rIndex = 0; rIndex < totalde; rIndex++)
                        {
                            routeChannel.DistanceElevationTable.Add(new DistanceElevation()
                            {
                                Distance = Convert.ToDecimal(otKey.values[rIndex * 2].Value),
                                Elevation = Convert.ToDecimal(otKey.values[rIndex * 2 + 1].Value)
                            });
                        }

                    }
                    else if (output is DivertHyd && otKey.key == "QI")
                    {
                        // Each QI group adds one row built from exactly its first five values. A
                        // group with fewer values throws, and the outer catch then stops
                        // processing of every later group for this glyph.
                        var divert = (output as DivertHyd);
                        var divertFlow = new DivertFlow()
                            {
                                Diversion1 = Convert.ToDecimal(otKey.values[0].Value),
                                Diversion2 = Convert.ToDecimal(otKey.values[1].Value),
                                Diversion3 = Convert.ToDecimal(otKey.values[2].Value),
                                Diversion4 = Convert.ToDecimal(otKey.values[3].Value),
                                Diversion5 = Convert.ToDecimal(otKey.values[4].Value),
                            };
                        divert.FlowTable.Add(divertFlow);
                    }
                    else if (output is RouteReservoir && otKey.key == "DS")
                    {
                        var routres = (output as RouteReservoir);
                        // Pairs become discharge and storage rows. As with the other tables, the
                        // last DS group wins.
                        routres.DischargeStorage.Clear();

                        var totalrs = otKey.values.Count / 2;
                        for (int rIndex = 0; rIndex < totalrs; rIndex++)
                        {
                            routres.DischargeStorage.Add(new DischargeStorage()
                            {
                                Discharge = Convert.ToDecimal(otKey.values[rIndex * 2].Value),
                                Storage = Convert.ToDecimal(otKey.values[rIndex * 2 + 1].Value)
                            });
                        }
                    }
                    else
                    {
                        foreach (var fieldData in otKey.values)
                        {
                            // NHYD is skipped here because the hydrograph id has already come from
                            // data.number through GlyphFactory.
                            if (fieldData.fieldname == "NHYD")
                                continue;

                            if (output is HydroGraph.HydroGraph && fieldData.fieldname == "IDOUT")
                            {
                                // StormIndex is taken only from a positive IDOUT, so zero or
                                // negative values leave the glyph's existing value.
                                if (Convert.ToInt32(fieldData.Value) > 0)
                                    (output as HydroGraph.HydroGraph).StormIndex = Convert.ToInt32(fieldData.Value);
                            }
                            else if (output is HydroGraph.StandHyd && otKey.key == "LO")
                            {
                                // In the case of standhyd, "LO" is loss method
                                var loss = (output as HydroGraph.StandHyd).LossMethod;
                                // Every field of an LO group is routed to the loss method through
                                // reflection, whatever its type. Failures of SetValue here are not
                                // logged.
                                SetValue(GenerateProperties(loss), fieldData.fieldname.ToLower(), loss, fieldData.Value);
                            }
                            else if (output is HydroGraph.StandHyd && fieldData.fieldname == "LOSS")
                            {
                                (output as HydroGraph.StandHyd).LossMethod.Type = (LossMethodType)Enum.Parse(typeof(LossMethodType), fieldData.Value.ToString());
                            }
                            else if (output is HydroGraph.StandHyd && fieldData.fieldname == "LGI" && !bSetLgi)
                            {
                                // Set actual Lag Type first
                                (output as HydroGraph.StandHyd).LGIType = (LgiCalculationType)Enum.Parse(typeof(LgiCalculationType), fieldData.Value.ToString());
                                // The flag limits this branch to the first LGI field. Any later
                                // LGI field falls through to the generic numeric branch and is set
                                // on a property named "lgi" if one exists.
                                bSetLgi = true;
                            }
                            else if (output is ReadHyd && fieldData.fieldname == "FILEPN")
                            {
                                // When the stored path does not exist, the scenario file's
                                // directory and its subdirectories are searched for the same file
                                // name and the first hit is used. With no hit, the original path
                                // is kept.
                                var file = fieldData.Value.ToString();
                                if (!File.Exists(file))
                                {
                                    string fileName = Path.GetFileName(file);
                                    String[] items = Directory.GetFiles(Path.GetDirectoryName(scePath), fileName, SearchOption.AllDirectories);
                                    if (items != null && items.Count() > 0)
                                    {
                                        file = items.First();
                                    }
                                }

                                (output as ReadHyd).FilePN = file;
                            }
                            else if ((fieldData.fieldType == FldType.ftINTEGER || fieldData.fieldType == FldType.ftLONG || fieldData.fieldType == FldType.ftSINGLE) &&
                                     SetValue(objectProperties, fieldData.fieldname.ToLower(), output, fieldData.Value) )
                            {}
                            else
                            {
                                Logger.Log.Debug(string.Format("Import - GenerateGlyph - Unable to find property {0} with value {1}",
                                    fieldData.fieldname, fieldData.Value.ToString()));
                            }
                        }
                    }
                }

                // Runs after every group is applied, so FpLgth always ends up equal to ChLgth,
                // whatever value was imported for it.
                if (output is RouteChannel)
                    (output as RouteChannel).FpLgth = (output as RouteChannel).ChLgth;
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }

            return output;
        }

        #region Project Loader: Storage & Methods

        /// <summary>
        /// Collects one text command while ReadOtthymo89 reads lines. parameterString gains one
        /// NewLine-terminated entry per parameter line, and the starred annotation lines are sorted
        /// into the other fields by their two-character prefix.
        /// </summary>
        private struct RecStruct
        {
            public List<string> detailComment;
            public List<string> summaryComment;
            public List<string> label;
            public string command;
            public string parameterString;
            public string position;
            public string rainGage;
            public string saveHyd;
        }

        /// <summary>
        /// The storm most recently created by CreateNewStorm, and the one a MODIFY STORM command
        /// updates. ReadOtthymo89 resets it to null at the start.
        /// </summary>
        private static StormOtthymo _previousStorm = null;
        /// <summary>
        /// Maps keys like "STORM.001" to file paths taken from the START command. ReadOtthymo89
        /// creates it fresh before any command is finished.
        /// </summary>
        private static Dictionary<string, string> _stormMapping = null;

        /// <summary>
        /// Builds one storm from a binary block and always appends it to the rain group, even after
        /// an exception. Keeping every storm in place preserves the position arithmetic used later.
        /// Names other than readstorm and massstorm leave Type at the StormOtthymo default, and the
        /// Chicago branch runs only when that default is Chicago.
        /// </summary>
        private static void AddStorm(ObjectData data, RainGroup raingroup, string scePath)
        {
            var storm = new StormOtthymo();
            try
            {
                switch (data.name.ToLower())
                {
                    case "readstorm":
                        storm.Type = StormFileType.Read;
                        break;
                    case "massstorm":
                        storm.Type = StormFileType.Mass;
                        break;
                    default:
                        break;
                }

                if (!string.IsNullOrEmpty(data.label1.Trim()))
                {
                    storm.Name = data.label1;
                }

                if (storm.Type != StormFileType.Chicago)
                {
                    // For file-based storms the path is the first value of the first group. A
                    // block with no groups throws here, and the storm is still added by the
                    // finally block.
                    var filePath = data.blockData[0].values[0].Value.ToString();
                    if (!File.Exists(filePath))
                    {
                        string fileName = Path.GetFileName(filePath);
                        String[] items = Directory.GetFiles(Path.GetDirectoryName(scePath), fileName, SearchOption.AllDirectories);
                        if (items != null && items.Count() > 0)
                        {
                            filePath = items.First();
                        }
                    }
                    storm.FileName = filePath;
                    // Mark as 'Loaded' to avoid overwrite when ModifyStorm is set
                    if (File.Exists(storm.FileName))
                        storm.DataSource = Storm.DataSourceType.Imported;
                }

                if (storm.Type == StormFileType.Mass)
                {
                    foreach (BlockData otKey in data.blockData)
                    {
                        foreach (FieldData fieldData in otKey.values)
                        {
                            // A mass storm takes only SDT and PTOT from its groups, and all other
                            // fields are ignored.
                            if (fieldData.fieldname == "SDT")
                                storm.UserTimeStep = Convert.ToDecimal(fieldData.Value);
                            else if (fieldData.fieldname == "PTOT")
                                storm.TotalPercipitation = Convert.ToDecimal(fieldData.Value);
                        }
                    }
                }

                if (storm.Type == StormFileType.Chicago)
                {
                    var stormProperties = GenerateProperties(storm);
                    foreach (BlockData otKey in data.blockData)
                    {
                        if (otKey.key == "TI")
                        {
                            // TI values are read as time and intensity pairs. For example, [0, 10,
                            // 5, 25] gives (0, 10) and (5, 25), and an odd trailing value is
                            // dropped.
                            var totalrs = otKey.values.Count/2;
                            for (int rIndex = 0; rIndex < totalrs; rIndex++)
                            {
                                storm.TimeIntensity.Add(new StormOtthymoIntensitySeries()
                                    {
                                        Time = Convert.ToDecimal(otKey.values[rIndex*2].Value),
                                        Value = Convert.ToDecimal(otKey.values[rIndex*2 + 1].Value),
                                    });
                            }
                        }
                        else
                        {
                            // Named Chicago parameters are assigned directly. Any other numeric
                            // field is tried on the storm by reflection, and failures are silently
                            // ignored.
                            foreach (FieldData fieldData in otKey.values)
                            {
                                if (fieldData.fieldname == "TD")
                                {
                                    storm.TotalDuration = Convert.ToDecimal(fieldData.Value);
                                    continue;
                                }

                                if (fieldData.fieldname == "R")
                                {
                                    storm.Ratio = Convert.ToDecimal(fieldData.Value);
                                    continue;
                                }

                                if (fieldData.fieldname == "SDT")
                                {
                                    storm.TimeStep = Convert.ToDecimal(fieldData.Value);
                                    continue;
                                }

                                if (fieldData.fieldname == "ICASE")
                                {
                                    // ICASE is cast straight to ChicagoICase from its integer
                                    // value, without checking that the value is defined.
                                    storm.IDFType = (ChicagoICase) Convert.ToInt32(fieldData.Value);
                                    continue;
                                }

                                if (fieldData.fieldname == "A")
                                {
                                    storm.A = Convert.ToDecimal(fieldData.Value);
                                    continue;
                                }

                                if (fieldData.fieldname == "B")
                                {
                                    storm.B = Convert.ToDecimal(fieldData.Value);
                                    continue;
                                }

                                if (fieldData.fieldname == "C")
                                {
                                    storm.C = Convert.ToDecimal(fieldData.Value);
                                    continue;
                                }

                                if (fieldData.fieldType == FldType.ftINTEGER
                                    || fieldData.fieldType == FldType.ftLONG
                                    || fieldData.fieldType == FldType.ftSINGLE)
                                {
                                    SetValue(stormProperties, fieldData.fieldname.ToLower(), storm, fieldData.Value);
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            finally
            {
                // Order is the 1-based position after the add. For example, storm i = 13 in
                // ReadScenario lands in group 3 as its second storm, so Order is 2.
                raingroup.Storms.Add(storm);
                storm.Order = raingroup.Storms.Count;
            }
        }

        /// <summary>
        /// Applies a modify-storm block to an existing storm. The first value of group 0 sets the
        /// modify type. Factor types then read their fields from group 1 and all other types from
        /// group 2. A null storm, or a missing group, throws and is only logged.
        /// </summary>
        private static void UpdateModifyStorm(ObjectData data, StormOtthymo modifyStorm)
        {
            try
            {
                var properties = GenerateProperties(modifyStorm);

                modifyStorm.ModifyStormType = (ModifyStormType)Convert.ToInt16(data.blockData[0].values[0].Value);

                if (modifyStorm.ModifyStormType == ModifyStormType.Factor)
                {
                    foreach (FieldData fieldData in data.blockData[1].values)
                    {
                        if (fieldData.fieldname.ToUpper().Trim() == "ICASE")
                        {
                            // An ICASE field inside the chosen group overwrites the type that was
                            // set from group 0.
                            modifyStorm.ModifyStormType = (ModifyStormType)Convert.ToInt16(fieldData.Value);
                            continue;
                        }
                        
                        if (fieldData.fieldType == FldType.ftINTEGER
                            || fieldData.fieldType == FldType.ftLONG
                            || fieldData.fieldType == FldType.ftSINGLE)
                        {
                            SetValue(properties, fieldData.fieldname.ToLower(), modifyStorm, fieldData.Value);
                        }
                    }
                }
                else
                {
                    foreach (FieldData fieldData in data.blockData[2].values)
                    {
                        if (fieldData.fieldname.ToUpper().Trim() == "ICASE")
                        {
                            modifyStorm.ModifyStormType = (ModifyStormType)Convert.ToInt16(fieldData.Value);
                            continue;
                        }

                        if (fieldData.fieldType == FldType.ftINTEGER
                            || fieldData.fieldType == FldType.ftLONG
                            || fieldData.fieldType == FldType.ftSINGLE)
                        {
                            SetValue(properties, fieldData.fieldname.ToLower(), modifyStorm, fieldData.Value);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Reorders the children of each DivertHyd and DuHyd to follow ChildGlyphOrder, then clears
        /// that order. Moving ChildGlyphOrder[i] to the front for i from last to first leaves the
        /// list in that order. For example, children [A, B, C] with order [B, A, C] go to [C, A,
        /// B], then [A, C, B], then [B, A, C]. ChildGlyphOrder needs at least as many entries as
        /// there are children.
        /// </summary>
        private static void CleanUpCommands(Scenario scenario)
        {

            foreach (DivertHyd divertHyd in scenario.Glyphs.OfType<DivertHyd>())
            {
                for (int i = divertHyd.ChildGlyphs.Count - 1; i > -1; i-- )
                {
                    divertHyd.ChildGlyphs.Move(divertHyd.ChildGlyphs.IndexOf(divertHyd.ChildGlyphOrder[i]), 0);
                }
                divertHyd.ChildGlyphOrder = null;
                // Each DivertHyd is also given a new hydrograph number from the scenario once its
                // children are in order.
                divertHyd.NHYD = scenario.NextHydrographNumber();
            }

            foreach (DuHyd duHyd in scenario.Glyphs.OfType<DuHyd>())
            {
                // A DuHyd with one or no children is not reordered, but its ChildGlyphOrder is
                // still cleared.
                if (duHyd.ChildGlyphs.Count > 1)
                {
                    for (int i = duHyd.ChildGlyphs.Count - 1; i > -1; i--)
                    {
                        duHyd.ChildGlyphs.Move(duHyd.ChildGlyphs.IndexOf(duHyd.ChildGlyphOrder[i]), 0);
                    }
                }
                duHyd.ChildGlyphOrder = null;
            }
        }

        /// <summary>
        /// Handles a line while the loop is waiting for a command. A recognized command other than
        /// FINISH sets record.command, appends the line's parameters and returns false, which moves
        /// the caller into parameter mode. Any other line, FINISH included, is stored by prefix and
        /// returns true so the caller keeps waiting. A line shorter than two characters has an
        /// empty prefix and goes to detailComment. An exception returns false.
        /// </summary>
        private static bool JustStartCommand(ref RecStruct record, String line)
        {
            bool output = false;
            String commandName;
            String linePrefix = line.Length > 1 ? line.Substring(0, 2) : string.Empty;
            try
            {
                commandName = GetCommandName(line);
                if (!string.IsNullOrEmpty(commandName) && commandName != "FINISH")
                {
                    record.command = commandName;
                    record.parameterString = record.parameterString + GetParameterString(line) + System.Environment.NewLine;
                }
                else
                {
                    switch (linePrefix)
                    {
                        case "*%":
                            record.position = line;
                            break;
                        case "*@":
                        case "*#":
                            record.summaryComment.Add(line);
                            break;
                        case "*\\":
                            record.label.Add(line);
                            break;
                        case "*=":
                            record.saveHyd = line;
                            break;
                        case "*?":
                            record.rainGage = line;
                            break;
                        default:
                             record.detailComment.Add(line);
                            break;
                    }
                    output = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            return output;
        }

        /// <summary>
        /// Parameters begin at column 21, index 20. A line of 19 characters or fewer yields an
        /// empty string, and a 25-character line yields its last five characters, trimmed.
        /// </summary>
        private static String GetParameterString(String line)
        {
            if (line.Length <= 19) return string.Empty;
            return line.Substring(20).Trim();
        }

        /// <summary>
        /// Turns the pending record into a storm or glyph. It returns true whenever a command was
        /// pending, which tells the caller to reset the record. Commands without a case here, such
        /// as PAUSE or PRINT HYD, are discarded by that reset. Storm commands go to the rain group
        /// and produce no glyph.
        /// </summary>
        private static bool FinishOneCommand(ref RecStruct record, String path, Scenario scenario, RainGroup raingroup, Dictionary<int, Tuple<Glyph, int>> glyphIdBlocks)
        {
            bool bReset = false;
            Glyph glyph = null;
            if (!string.IsNullOrEmpty(record.command))
            {
                bReset = true;

                switch (record.command)
                {
                    case "START":
                        CreateStormMapping(record);
                        break;
                    case "READ STORM":
                        CreateNewStorm(record, raingroup, StormFileType.Read, path);
                        break;
                    case "MODIFY STORM":
                        // A MODIFY STORM that comes before any storm has been created is ignored.
                        if (_previousStorm == null)
                            break;
                        _previousStorm.PopulateModifyStormProperties(record.parameterString);
                        break;
                    case "CHICAGO STORM":
                        CreateNewStorm(record, raingroup, StormFileType.Chicago, path);
                        break;
                    case "MASS STORM":
                        CreateNewStorm(record, raingroup, StormFileType.Mass, path);
                        break;
                    case "ADD HYD":
                        glyph = new AddHyd();
                        break;
                    case "SHIFT HYD":
                        glyph = new ShiftHyd();
                        break;
                    case "DIVERT HYD":
                        glyph = new DivertHyd();
                        break;
                    case "COMPUTE DUHYD":
                        glyph = new DuHyd();
                        break;
                    case "CALIB STANDHYD":
                        glyph = new HydroGraph.StandHyd();
                        break;
                    case "CALIB NASHYD":
                        glyph = new HydroGraph.NasHyd();
                        break;
                    case "CALIB WILHYD":
                        glyph = new HydroGraph.WilHyd();
                        break;
                    case "DESIGN SCSHYD":
                        glyph = new HydroGraph.ScsHyd();
                        break;
                    case "ROUTE CHANNEL":
                        glyph = new RouteChannel();
                        break;
                    case "ROUTE PIPE":
                        glyph = new RoutePipe();
                        break;
                    case "ROUTE MUSK-CUNG":
                        glyph = new MuskingumCunge();
                        break;
                    case "ROUTE RESERVOIR":
                        glyph = new RouteReservoir();
                        break;
                }

                if (glyph != null)
                {
                    PopulateGlyph(glyph, record, scenario, glyphIdBlocks);
                }
            }
            return bReset;
        }

        /// <summary>
        /// Reads the numbers in the START parameters, counted across all its lines in order. The
        /// third number is the storm file count, and a fourth must exist or the conversion throws
        /// and nothing is mapped. The last count lines are then mapped from the end backwards. With
        /// lines [L0, L1, p1, p2] and a count of 2, STORM.001 maps to p2 and STORM.002 to p1. A
        /// count larger than the line count runs past the start of the array and throws, which is
        /// logged, but keys added before the throw stay in the mapping.
        /// </summary>
        private static void CreateStormMapping(RecStruct record)
        {
            // The pattern matches plain integers and decimals such as "1.000" or ".5", and digits
            // inside file names on later lines count as matches too.
            Regex regexObj = new Regex(@"[0-9]+\.?[0-9]+|\.?[0-9]+");
            int stormFileCount = 0;
            try
            {
                MatchCollection matchResults = regexObj.Matches(record.parameterString);
                stormFileCount = Convert.ToInt32(Convert.ToDecimal(matchResults[2].Value));
                Convert.ToInt32(Convert.ToDecimal(matchResults[3].Value));
                if (stormFileCount > 0)
                {
                    String[] filePaths = record.parameterString.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    for (var i = filePaths.Count() - 1; i > filePaths.Count() - 1 - stormFileCount; i--)
                    {
                        _stormMapping.Add("STORM." + (_stormMapping.Count + 1).ToString("D3"), filePaths[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Order is set before the add, so it is the same 1-based position that AddStorm gives. The
        /// scenario file's directory is passed along with the mapping for resolving storm paths. If
        /// PopulateProperties throws, the storm is not added and _previousStorm keeps its earlier
        /// value.
        /// </summary>
        private static void CreateNewStorm(RecStruct record, RainGroup raingroup, StormFileType type, String path)
        {
            var storm = new StormOtthymo();
            Pri.LongPath.FileInfo scenarioFileInfo = new Pri.LongPath.FileInfo(path);
            try
            {
                storm.Type = type;
                storm.PopulateProperties(record.parameterString, _stormMapping, scenarioFileInfo.DirectoryName);
                storm.Order = raingroup.Storms.Count + 1;
                raingroup.Storms.Add(storm);
                _previousStorm = storm;
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Creates the glyph's scenario entry from a finished record: position from the "*%" line,
        /// properties from the parameter text, a valid hydrograph number, a display name and, for
        /// hydrographs, a rain gauge. The same glyphIdBlocks dictionary is passed to every glyph of
        /// one file. An exception is logged and leaves the glyph as far as it got.
        /// </summary>
        private static void PopulateGlyph(Glyph glyph, RecStruct record, Scenario scenario, Dictionary<int, Tuple<Glyph, int>> glyphIdBlocks)
        {
            Regex regexObj = new Regex(@"[0-9]+\.?[0-9]+|\.?[0-9]+");
            try
            {
                MatchCollection matchResults;
                if (!string.IsNullOrEmpty(record.position) && record.position.Length > 0)
                {
                    matchResults = regexObj.Matches(record.position);
                    if (matchResults.Count > 0)
                    {
                        // The first two numbers on the position line are scaled by ten. For
                        // example, "*% 12.5 3" gives Left 125 and Top 30. A line holding only one
                        // number throws at the second index, and the glyph is then never added to
                        // the scenario.
                        glyph.Left = Convert.ToDouble(matchResults[0].Value) * 10;
                        glyph.Top = Convert.ToDouble(matchResults[1].Value) * 10;
                    }
                }
                glyph.PopulateProperties(record.parameterString, glyphIdBlocks);

                scenario.GlyphAdd(glyph, VO3.BusinessObjects.Unit.Metric);

                // If the scenario rejects the parsed hydrograph number, it is replaced by the
                // value from NextHydrographNumber.
                if (!scenario.ValidateHydroGraphNumber(glyph))
                    glyph.NHYD = scenario.NextHydrographNumber().ToString();

                // The name is the text after the last '^' of the first label line. For example,
                // "*\ ^Pond A" gives "Pond A". A line with no '^' keeps the whole line, and a line
                // ending in '^' falls back to the type name and number, such as "AddHyd - 5".
                if (record.label.Count > 0 && !record.label[0].Trim().EndsWith("^"))
                {
                    glyph.Name = record.label[0].Substring(record.label[0].LastIndexOf("^") + 1);
                }
                else
                {
                    glyph.Name = glyph.GetType().Name + " - " + glyph.NHYD;
                }
                if (glyph is HydroGraph.HydroGraph && !string.IsNullOrEmpty(record.rainGage))
                {
                    matchResults = regexObj.Matches(record.rainGage);
                    if (matchResults.Count > 0)
                    {
                        (glyph as HydroGraph.HydroGraph).RainGauge = scenario.RainGauges[Convert.ToInt32(Convert.ToDecimal(matchResults[0].Value)) - 1];
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// position, rainGage and saveHyd are not reset here, so they keep their last values into
        /// later records until a new annotation line replaces them.
        /// </summary>
        private static void ClearRecordStruct(ref RecStruct record)
        {
            record.detailComment = new List<string>();
            record.summaryComment = new List<string>();
            record.label = new List<string>();
            record.command = string.Empty;
            record.parameterString = string.Empty;
        }

        /// <summary>
        /// Maps a line to its canonical command name by prefix, case-sensitively, and returns an
        /// empty string when nothing matches. A line with leading spaces never matches, which is
        /// how continuation lines are told apart from commands. "COMPUTE DUALHYD" is folded into
        /// "COMPUTE DUHYD".
        /// </summary>
        private static String GetCommandName(String line)
        {
            String output = string.Empty;
            try
            {
                if (line.StartsWith("START"))
                {
                    //Get rain ratio and rain groups command
                    // Add "START      1    2   1.000" to storm matching
                    output = "START";
                }
                else if (line.StartsWith("PAUSE"))
                {
                    output = "PAUSE";
                }
                else if (line.StartsWith("FINISH"))
                {
                    output = "FINISH";
                }
                else if (line.StartsWith("READ STORM"))
                {
                    output = "READ STORM";
                }
                else if (line.StartsWith("MODIFY STORM"))
                {
                    output = "MODIFY STORM";
                }
                else if (line.StartsWith("CHICAGO STORM"))
                {
                    output = "CHICAGO STORM";
                }
                else if (line.StartsWith("MASS STORM"))
                {
                    output = "MASS STORM";
                }
                else if (line.StartsWith("STORE HYD"))
                {
                    output = "STORE HYD";
                }
                else if (line.StartsWith("PRINT HYD"))
                {
                    output = "PRINT HYD";
                }
                else if (line.StartsWith("SAVE HYD"))
                {
                    output = "SAVE HYD";
                }
                else if (line.StartsWith("READ HYD"))
                {
                    output = "READ HYD";
                }
                else if (line.StartsWith("ADD HYD"))
                {
                    output = "ADD HYD";
                }
                else if (line.StartsWith("SHIFT HYD"))
                {
                    output = "SHIFT HYD";
                }
                else if (line.StartsWith("DIVERT HYD"))
                {
                    output = "DIVERT HYD";
                }
                else if (line.StartsWith("COMPUTE HYD"))
                {
                    output = "COMPUTE HYD";
                }
                else if (line.StartsWith("COMPUTE URBHYD"))
                {
                    output = "COMPUTE URBHYD";
                }
                else if (line.StartsWith("COMPUTE DUHYD") || line.StartsWith("COMPUTE DUALHYD"))
                {
                    output = "COMPUTE DUHYD";
                }
                else if (line.StartsWith("CALIB STANDHYD"))
                {
                    output = "CALIB STANDHYD";
                }
                else if (line.StartsWith("CALIB NASHYD"))
                {
                    output = "CALIB NASHYD";
                }
                else if (line.StartsWith("CALIB WILHYD"))
                {
                    output = "CALIB WILHYD";
                }
                else if (line.StartsWith("DESIGN SCSHYD"))
                {
                    output = "DESIGN SCSHYD";
                }
                else if (line.StartsWith("ROUTE CHANNEL"))
                {
                    output = "ROUTE CHANNEL";
                }
                else if (line.StartsWith("ROUTE PIPE"))
                {
                    output = "ROUTE PIPE";
                }
                else if (line.StartsWith("ROUTE MUSK-CUNG"))
                {
                    output = "ROUTE MUSK-CUNG";
                }
                else if (line.StartsWith("ROUTE RESERVOIR"))
                {
                    output = "ROUTE RESERVOIR";
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            return output;
        }

        #endregion

        /// <summary>
        /// Reads one binary scenario. The fixed order is: header, gauge count, ten rain and run
        /// groups, an unused first block, storms, glyphs, correction records and modify-storm
        /// blocks. After that, positions and links are applied from the .mdr symbol file. Any
        /// exception shows a message and returns null.
        /// </summary>
        public static Scenario ReadScenario(String path, Project project)
        {
            var glyphs = new Dictionary<int, Glyph>();
            Dictionary<int, SymbolInfo> symbols;
            Scenario scenario = null;
            String header = "VisualOTTHYMO";
            try
            {
                LoadVO2InputFormat();
                // The symbol file is found by swapping ".sce" for ".mdr" in the path. A null
                // result means the symbols could not be read, and the import stops with the
                // message below.
                symbols = MetaDrawhelper.GetMetaDrawSymbolDetails(path.Replace(".sce", ".mdr"));
                if (symbols != null)
                {
                    // The whole file is loaded into memory, so Length and Position checks in
                    // LoadInfoOnCorrectReal work on that buffer.
                    var stream = new MemoryStream(File.ReadAllBytes(path));
                    scenario = new ScenarioOtthymo(project);
                    scenario.Name = project.GetUniqueScenarioName(Path.GetFileNameWithoutExtension(path));
                    scenario.Description = scenario.Name;
                    using (var reader = new BinaryReader(stream))
                    {
                        // The header is compared ignoring case. When the first 13 characters do
                        // not match, one more character is consumed before the fixed fields that
                        // follow.
                        if (string.Compare(new String(reader.ReadChars(header.Length)), header, true) != 0)
                            reader.ReadChar();
                        reader.ReadInt16();
                        reader.ReadInt16();
                        reader.ReadInt16();
                        reader.ReadInt32();
                        scenario.IsShowLabel = Convert.ToBoolean(reader.ReadInt16());

                        // Gauge entries are read only to advance the stream. The scenario's gauge
                        // list is then emptied, so no gauges come from this file.
                        int totalGauges = reader.ReadInt16();
                        for (int i = 0; i < totalGauges; i++)
                        {
                            reader.ReadInt16();
                        }
                        scenario.RainGauges.Clear();

                        var raingroups = new List<RainGroup>();
                        // Ten rain groups are created whatever the file contains, each paired with
                        // a run group. For example, scenario "Base" gets "Base - Rain 03" with
                        // "Run 03".
                        for (int i = 0; i < 10; i++)
                        {
                            var raingroup = new RainGroup()
                            {
                                Name = scenario.Name + " - Rain " + (i + 1).ToString("00")
                            };
                            raingroups.Add(raingroup);
                            scenario.Project.RainGroups.Add(raingroup);
                            scenario.Project.RunGroups.Add(new RunGroupOtthymo()
                            {
                                ScenarioId = scenario.Id,
                                Name = "Run " + (i + 1).ToString("00"),
                                RainGroup = raingroup
                            });
                        }

                        // The first block is consumed only to advance the stream, and its result
                        // is discarded.
                        ReadBlock(reader);

                        int totalStorms = reader.ReadInt32();
                        for (int i = 0; i < totalStorms; i++)
                        {
                            reader.ReadInt32();
                            // Storm i goes to rain group i % 10. The Int32 before each block is
                            // read and not used.
                            AddStorm(ReadBlock(reader), raingroups[i % 10], path);
                        }

                        int totalGlyphs = reader.ReadInt32();
                        for (int i = 0; i < totalGlyphs; i++)
                        {
                            // The Int32 before each glyph block is its id in the symbol file and
                            // becomes the key in glyphs. A repeated id makes Add throw, and the
                            // whole import then returns null.
                            int id = reader.ReadInt32();
                            Glyph glyph = GenerateGlyph(ReadBlock(reader), scenario, path);
                            if (glyph != null)
                            {
                                scenario.GlyphAdd(glyph, VO3.BusinessObjects.Unit.Metric, false);
                                glyphs.Add(id, glyph);
                            }
                        }

                        // Corrections must be applied after both storms and glyphs exist, because
                        // they are looked up by storm position and hydrograph number.
                        LoadInfoOnCorrectReal(reader, scenario, raingroups);

                        int totalModifyStorms = reader.ReadInt32();
                        for (int i = 0; i < totalModifyStorms; i++)
                        {
                            reader.ReadInt32();
                            // Modify block i updates the storm that AddStorm placed for storm
                            // index i, at group i % 10 and position i / 10.
                            UpdateModifyStorm(ReadBlock(reader), raingroups[i % 10].Storms[i / 10] as StormOtthymo);
                        }
                    }

                    // Glyphs with no symbol entry keep the positions set during import and get no
                    // links.
                    foreach (int id in glyphs.Keys)
                    {
                        if (symbols.ContainsKey(id))
                        {
                            Glyph glyph = glyphs[id];
                            glyph.Left = symbols[id].Left;
                            glyph.Top = symbols[id].Top;
                            // Links are made only to glyphs that were imported successfully. Ids
                            // of glyphs that failed to build are skipped.
                            foreach (int linkId in symbols[id].PrimaryConnections)
                            {
                                if (glyphs.ContainsKey(linkId))
                                    glyph.AddLink(glyphs[linkId], false, null);
                            }
                            foreach (int linkId in symbols[id].SecondaryConnections)
                            {
                                if (glyphs.ContainsKey(linkId))
                                    glyph.AddLink(glyphs[linkId], false, null);
                            }
                            // MajorFirst is true when there is any primary connection, or when
                            // there are no secondary ones. For example, 0 primary and 2 secondary
                            // give false.
                            if (glyph is DuHyd)
                                (glyph as DuHyd).MajorFirst = symbols[id].PrimaryConnections.Count > 0 || symbols[id].SecondaryConnections.Count == 0;
                        }
                    }
                    // The spatial index is rebuilt once all positions are final.
                    scenario.VisualItemSource.ReIndexQuadTree();
                }
                else
                {
                    // No rain groups or glyphs have been created at this point, and null is
                    // returned.
                    MessageBox.Show(string.Format("Unable to import selected scenario {0}. (MDraw may not be registered)", path), "Import", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                scenario = null;
                MessageBox.Show(string.Format("Unable to import selected scenario {0}.", path), "Import", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Log.Debug(ex);
            }
            return scenario;
        }

        public static List<Scenario> ReadProject(String path, Project project)
        {
            TextReader reader = null;
            Scenario scenario;
            String line;
            VO3.BusinessObjects.Unit unit;
            var output = new List<Scenario>();
            try
            {
                LoadVO2InputFormat();
                reader = new StreamReader(path);
                line = reader.ReadLine().Replace("\"", string.Empty);
                if (line == "[Visual OTTHYMO Project File]")
                {
                    reader.ReadLine();
                    line = reader.ReadLine();
                    // The integer is converted to Unit with Enum.ToObject without a range check,
                    // and later applied to every imported scenario.
                    unit = (VO3.BusinessObjects.Unit)Enum.ToObject(typeof(VO3.BusinessObjects.Unit), int.Parse(line));
                    reader.ReadLine();
                    int totalScenarios = int.Parse(reader.ReadLine());
                    for (int i = 0; i < totalScenarios; i++)
                    {
                        line = reader.ReadLine();
                        reader.ReadLine();
                        reader.ReadLine();
                        reader.ReadLine();
                        reader.ReadLine();
                        // The scenario name is the third piece of the line split on quotes with
                        // empty pieces removed. For example, "Main","Base" gives [Main, ",",
                        // Base], so Base.sce is opened in the project's directory.
                        scenario = ReadScenario(string.Format("{0}{1}{2}.sce", new FileInfo(path).Directory.FullName, Path.DirectorySeparatorChar,
                            line.Split("\"".ToCharArray(), StringSplitOptions.RemoveEmptyEntries)[2]), project);
                        if (scenario != null)
                        {
                            (scenario as ScenarioOtthymo).Unit = unit;
                            project.Scenarios.Add(scenario);
                            output.Add(scenario);
                        }
                        // Saving happens even when the scenario failed, which also keeps any
                        // groups created before the failure.
                        project.DBContext.SaveChanges();
                    }
                }
                else
                {
                    MessageBox.Show("Unable to import old version of VO1 file.", "Import", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
                MessageBox.Show("Unable to import old version of VO1 file.", "Import", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (reader != null) reader.Close();
                // Clearing the table forces the next import to reread the data file.
                _dataType = null;
                project.DBContext.RejectChanges();
            }
            return output;
        }

        /// <summary>
        /// Imports a text command file. The first character of line 1 selects the units (2, the
        /// number Export writes for Metric, gives Metric, anything else Imperial). Line 2 is skipped, and commands start at line 3.
        /// Everything goes into a single rain group and run.
        /// </summary>
        public static Scenario ReadOtthymo89(String path, Project project)
        {
            {
                Scenario scenario = null;
                string line = string.Empty;
                string commandName = string.Empty;
                bool bCommandEnd = false;
                FileStream fileStream = null;
                bool bIsMandatoryLineComplete = false;
                var glyphIdBlocks = new Dictionary<Int32, Tuple<Glyph, Int32>>();
                try
                {
                    scenario = new ScenarioOtthymo(project);
                    scenario.Name = project.GetUniqueScenarioName(Path.GetFileNameWithoutExtension(path));

                    // Resetting here stops a MODIFY STORM in this file from changing a storm left
                    // over from an earlier import.
                    _previousStorm = null;
                    fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
                    StreamReader sr = new StreamReader(fileStream);
                    (scenario as ScenarioOtthymo).Unit = (Convert.ToInt32(sr.ReadLine().Substring(0, 1)) == (int)VO3.BusinessObjects.Unit.Metric
                                    ? VO3.BusinessObjects.Unit.Metric
                                    : VO3.BusinessObjects.Unit.Imperial);
                    sr.ReadLine();

                    // The first command line is read ahead of the loop, and the loop recomputes
                    // its command name.
                    line = sr.ReadLine();
                    commandName = GetCommandName(line);
                    RecStruct record = new RecStruct();
                    bIsMandatoryLineComplete = false;
                    ClearRecordStruct(ref record);
                    var raingroup = new RainGroup()
                    {
                        Name = scenario.Name + " - Rain 01"
                    };
                    project.RainGroups.Add(raingroup);
                    project.RunGroups.Add(new RunGroupOtthymo()
                    {
                        ScenarioId = scenario.Id,
                        Name = "Run 01",
                        RainGroup = raingroup
                    });

                    // START must come before any storm command, because storms resolve their file
                    // keys through this mapping.
                    _stormMapping = new Dictionary<string, String>();
                    // Lines are handled as a small state machine. Annotation lines come before a
                    // command. The command line itself starts a record, and indented lines that
                    // follow add parameters. The next unindented line, or a "*:" line, finishes
                    // the pending command. FINISH ends the loop, and anything after it is ignored.
                    while (line != null && !bCommandEnd)
                    {
                        // Blank lines are skipped without ending the pending command.
                        if (string.IsNullOrEmpty(line))
                        {
                            line = sr.ReadLine();
                            continue;
                        }

                        // commandName is recomputed for every line, so this test and the branch below
                        // use the command name of the current line.
                        commandName = GetCommandName(line);
                        if (commandName != "Invalid Command")
                        {
                            // A "*:" line finishes the pending command and puts the loop back into
                            // waiting for the next command's annotations.
                            if (line.StartsWith("*:"))
                            {
                                if (FinishOneCommand(ref record, path, scenario, raingroup, glyphIdBlocks))
                                {
                                    //Reset flag for handling next group infomation
                                    ClearRecordStruct(ref record);
                                }
                                bIsMandatoryLineComplete = true;
                            }
                            else if (bIsMandatoryLineComplete)
                            {
                                // While waiting, a command line sets the record's command and
                                // returns false, so indented lines after it are taken as
                                // parameters. Annotation lines return true and keep the loop
                                // waiting.
                                bIsMandatoryLineComplete = JustStartCommand(ref record, line.Trim());
                            }
                            else if (line.StartsWith(" ") && !string.IsNullOrEmpty(record.command))
                            {
                                // Some commands like Storm, Map, etc has multiple line parameters
                                // that need to be concatenated
                                record.parameterString = record.parameterString + GetParameterString(line) + System.Environment.NewLine;
                            }
                            else
                            {
                                // Any unindented line outside waiting mode first finishes the
                                // pending command. It reports true only when a command was
                                // actually pending.
                                if (FinishOneCommand(ref record, path, scenario, raingroup, glyphIdBlocks))
                                {
                                    //Reset flag for handling next lines along with new output string
                                    ClearRecordStruct(ref record);
                                }

                                if (!string.IsNullOrEmpty(commandName))
                                {
                                    // The pending command was already finished just above, so
                                    // stopping here loses nothing that was read.
                                    if (commandName == "FINISH")
                                        bCommandEnd = true;
                                    else
                                    {
                                        // A command that follows parameter lines directly starts a
                                        // new record. Waiting mode is set so the lines after it go
                                        // through JustStartCommand.
                                        bIsMandatoryLineComplete = true;
                                        record.command = commandName;
                                        record.parameterString = record.parameterString + GetParameterString(line) + Environment.NewLine;
                                    }
                                }
                                else
                                {
                                    // An annotation line outside waiting mode starts the
                                    // annotations of the next command and switches back to waiting
                                    // mode.
                                    bIsMandatoryLineComplete = JustStartCommand(ref record, line.Trim());
                                    if (line.StartsWith("*%"))
                                        record.position = line.Trim();
                                    else if (line.StartsWith("*@") || line.StartsWith("*#"))
                                        record.summaryComment.Add(line.Trim());
                                    else
                                        record.detailComment.Add(line.Trim());
                                }
                            }
                        }
                        line = sr.ReadLine();
                    }
                    // Runs once every glyph exists, putting DivertHyd and DuHyd children into
                    // their recorded order.
                    CleanUpCommands(scenario);

                    // One glyph left at (0, 0), for example because it had no usable "*%" line, is
                    // enough to lay out the whole scenario again.
                    if (scenario.Glyphs.Where(glyph => glyph.Top == 0 && glyph.Left == 0).Any())
                        GlyphLayout.DoLayout(scenario);

                    // The spatial index is rebuilt after layout, so it reflects the final
                    // positions.
                    scenario.VisualItemSource.ReIndexQuadTree();
                }
                catch (Exception ex)
                {
                    // Any unexpected failure discards the scenario and reports the path. The
                    // details go only to the debug log.
                    scenario = null;
                    MessageBox.Show(string.Format("Unable to import selected scenario {0}.", path), "Import", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Logger.Log.Debug(ex);
                }
                finally
                {
                    // The file stream is closed whether the import succeeded or not.
                    if (fileStream != null) fileStream.Close();
                }
                return scenario;

            }
        }
        #endregion
    }
}
