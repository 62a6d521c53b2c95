/*
 * Holds one typed list of rows loaded from XML, or filled by a subclass for Custom tables, with
 * name lookup and save/load of row references. Initialize does the load in a fixed order: the
 * pre-initialization hook, the XML import that feeds each element to NodeProcessor, and the
 * post-initialization hook; then a duplicate-name check, picking the None and default rows, a
 * sort, and the post-sort hook. Errors gathered in errorBuffer along the way are logged at the
 * end. GetRowByName resolves names and can create placeholder rows. Saved references are written
 * as a name or as a position, and position-based loading needs DeSerializeAllAllInternalNames to
 * have read the saved name list first, so old positions map back to names.
 */
using System;
using System.Collections.Generic;

namespace IxsaTia
{
    /// <summary>
    /// Objects such as ObjectTypes get extracted from XML into a list.  The resulting dataset is static, generally never changes once extracted (well, once per savegame load, or in the Map Editor), and can be accessed by code
    /// </summary>
    public abstract class ZenmevelDynamicTable<T> : ZenmevelDynamicTableBase where T : ZenmevelDynamicTableRow, new()
    {
        //Public Properties
        public readonly List<T> Rows = new List<T>();
        /// <summary>
        /// Decides in Initialize whether rows are imported from an XML directory or left for the
        /// subclass to fill (Custom).
        /// </summary>
        public readonly ZenmevelDynamicTableType TableType;
        /// <summary>
        /// Name-to-row map that GetRowByName checks first. Rows created by GetRowByName are added
        /// to it, and a null result falls back to a scan of Rows.
        /// </summary>
        public readonly ZenmevelSparseLookup<string, T> RowsByName = new ZenmevelSparseLookup<string, T>();
        /// <summary>
        /// When false, SerializeByIndex, SerializeByInternalName and every deserialize path log an
        /// error and write or return nothing.
        /// </summary>
        public readonly bool IsPrimaryKeyStrict;
        /// <summary>
        /// SerializeByIndex and the two name-list methods refuse to run without this. Index-based
        /// reading only logs when it is false and carries on.
        /// </summary>
        public readonly bool AreSerializationsByIndex;
        /// <summary>
        /// Set in Initialize to the first row flagged IsDefault. ReturnFallbackOrNull returns it
        /// when the caller allows a fallback.
        /// </summary>
        public T DefaultRow;
        /// <summary>
        /// Set in Initialize to a row named None, compared case-insensitively.
        /// </summary>
        public T NoneRow;

        //Private Members
        private string[] rowNamesByOldIndex;
        /// <summary>
        /// Collects error text while Initialize runs, both XML import errors routed through
        /// ZenmevelXML.CurrentErrorLog and LogError calls. It is written to the debug log and
        /// cleared at the end of Initialize.
        /// </summary>
        private readonly ZenmevelCharacterBuffer errorBuffer = new ZenmevelCharacterBuffer();
        /// <summary>
        /// Static, so it is shared by all tables of the same closed generic type. When false, the
        /// message about a missing old-index name list is logged with DoNotShow instead of as info.
        /// </summary>
        public static bool CommplainAboutRowNamesByOldIndexNullsVisibly = true;
        /// <summary>
        /// Together with the minor number below, this sets a save version. Rows missing when
        /// loading from a save older than that version are returned without the not-found message
        /// from the fallback step.
        /// </summary>
        public int MinGameVersion_Major_ToComplainAboutDeserializationIssues = 0;
        public int MinGameVersion_Minor_ToComplainAboutDeserializationIssues = 0;

        //Constructors
        protected ZenmevelDynamicTable(string SourceName, ZenmevelDynamicTableType TableType = ZenmevelDynamicTableType.XMLDirectory, bool IsPrimaryKeyStrict = true, bool AreSerializationsByIndex = false)
            :base(SourceName)
        {
            this.TableType = TableType;
            this.IsPrimaryKeyStrict = IsPrimaryKeyStrict;
            this.AreSerializationsByIndex = AreSerializationsByIndex;
        }

        /// <summary>
        /// Required to initialize this the first time, to know where to pull the XML data from, and which rows to update (for mods)
        /// </summary>
        /// <param name="LoadType"></param>
        public override void Initialize(XmlLoadType LoadType)
        {
            try
            {
                // Registers the table in the base class's shared list before any loading, so it is
                // recorded even if a later step throws.
                ZenmevelDynamicTableBase.tablesThatHaveBeenInitialized.Add(this);

                errorBuffer.Clear();
                // Points the XML layer's shared error log at this table's buffer, so import errors
                // land here. It is reset to null after the catch.
                ZenmevelXML.CurrentErrorLog = errorBuffer;

                DoPreInitializationLogic();

                switch (TableType)
                {
                    case ZenmevelDynamicTableType.XMLDirectory:
                        // Each XML element is handed to NodeProcessor together with its row
                        // object, and subclasses override NodeProcessor to read the fields.
                        ZenmevelXML.ImportIntoDynamicTable_XMLDirectory(LoadType, this, new XmlDynamicTableImportRowProcessor<T>(this.NodeProcessor));
                        break;
                    // Custom tables get no import here, so their rows must come from the hooks or
                    // from GetRowByName with creation.
                    case ZenmevelDynamicTableType.Custom:
                        //Nothing to do here
                        break;
                }

                DoPostInitializationLogic();

                // Duplicate check: existing holds first occurrences and didItAlreadyErrorOut holds
                // each repeated name once. For names A, B, A, A, the second A is flagged and the
                // third finds it already listed, so only A is reported. The comparison is exact
                // and case-sensitive, and its cost grows with the square of the row count.
                List<string> existing = new List<string>();
                List<string> didItAlreadyErrorOut = new List<string>();
                for ( int i = 0; i < Rows.Count; i++ )
                {
                    T tc = Rows[i];
                    string internalName = tc.InternalName;
                    bool foundDupe = false;
                    for (int k = 0; k < existing.Count; k++)
                    {
                        string iName = existing[k];
                        if (internalName.Length != iName.Length)
                            continue;

                        bool nameMatches = true;
                        for (int o = 0; o < internalName.Length; o++)
                        {
                            if (internalName[o] != iName[o])
                            {
                                nameMatches = false;
                                break;
                            }
                        }
                        if (nameMatches)
                        {
                            foundDupe = true;
                            break;
                        }
                    }
                    if (foundDupe)
                    {
                        if (!didItAlreadyErrorOut.Contains(internalName))
                            didItAlreadyErrorOut.Add(internalName);
                    }
                    else
                        existing.Add(internalName);
                }
                // Duplicates are only reported, and every row stays in Rows.
                if (didItAlreadyErrorOut.Count > 0)
                {
                    errorBuffer.Add("\n").Add("found following duplicated row internal names:");
                    for (int i = 0; i < didItAlreadyErrorOut.Count; i++)
                        errorBuffer.Add("\n").Add(didItAlreadyErrorOut[i]);
                }


                // The scan ends at the first row with IsDefault set, so NoneRow is taken only from
                // rows up to and including that one. With no default row, the last row named None
                // wins and DefaultRow keeps whatever value it had.
                for ( int i = 0; i < Rows.Count; i++ )
                {
                    T tc = Rows[i];
                    if ( tc.InternalName.Equals("None", StringComparison.InvariantCultureIgnoreCase) )
                        NoneRow = tc;
                    if ( tc.IsDefault )
                    {
                        this.DefaultRow = tc;
                        break; //and then we will be done with this loop
                    }
                }

                // Rows with a non-negative SortOrder come first, ordered by SortOrder, and rows
                // with a negative SortOrder follow in RowIndex order. For SortOrders 5, -1
                // (RowIndex 1), 2, -1 (RowIndex 3), the result is 2, 5, then RowIndex 1, then
                // RowIndex 3. List.Sort is not stable, so rows with equal non-negative SortOrders
                // may come out in any order. After this, a row's position in Rows can differ from
                // its RowIndex.
                Rows.Sort(delegate(T Left, T Right)
                {
                    if (Left.SortOrder < 0 && Right.SortOrder < 0)
                        return Left.RowIndex.CompareTo(Right.RowIndex);
                    else if (Left.SortOrder < 0)
                        return +1;
                    else if (Right.SortOrder < 0)
                        return -1;
                    else
                        return Left.SortOrder.CompareTo(Right.SortOrder);
                } );

                DoPostInitializationAndSortingLogic();
            }
            catch (Exception e)
            {
                // Any exception from the import, the hooks, the checks or the sort is logged here,
                // skipping the remaining steps. Initialize then still flushes the error buffer.
                ZenmevelDebugging.ZenmevelDebugLog("Error while initializing a table " + this.GetType() + ": " + e, Verbosity.ShowAsError);
            }
            if (errorBuffer.GetLength() > 0)
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("Errors in reading " + this.GetType().Name + errorBuffer.ToString(), Verbosity.ShowAsError);

            errorBuffer.Clear();
            ZenmevelXML.CurrentErrorLog = null;
        }

        /// <summary>
        /// These shorter overloads fill in no creation, no expansion and no default fallback, with
        /// swaps allowed.
        /// </summary>
        public T GetRowByName(string Name)
        {
            return GetRowByName(Name, false, null);
        }
        public T GetRowByName(string Name, bool CreateIfNotPresent)
        {
            return GetRowByName(Name, CreateIfNotPresent, null);
        }
        public T GetRowByName(string Name, bool CreateIfNotPresent, Expansion ForExpansion)
        {
            return GetRowByName(Name, CreateIfNotPresent, ForExpansion, false, LookupSwapAllowed.Yes);
        }
        public T GetRowByName(string Name, bool CreateIfNotPresent, Expansion ForExpansion, bool UseDefaultIfBroken)
        {
            return GetRowByName(Name, CreateIfNotPresent, ForExpansion, UseDefaultIfBroken, LookupSwapAllowed.Yes);
        }
        /// <summary>
        /// Attempts to find a row with the corresponding name.  If it can't, and if CreateIfNotPresent is true, a new one will be created.  If it isn't and CreateIfNotPresent is false, it will return 
        /// </summary>
        public T GetRowByName(string Name, bool CreateIfNotPresent, Expansion ForExpansion, bool UseDefaultIfBroken, LookupSwapAllowed SwapAllowed)
        {
            // A null or empty name is logged and returns null, even when CreateIfNotPresent is
            // set.
            if (Name == null || Name.Length <= 0)
            {
                ZenmevelDebugging.ZenmevelDebugLog( "ZenmevelDynamicTable<" + typeof(T).Name + ">.GetRowByName() called with null or empty name", Verbosity.ShowAsError);
                return default(T);
            }

            T valueInDict = RowsByName[Name];
            if (valueInDict != null)
                return valueInDict;

            // Slow path: scans Rows using each row's Matches check. A row found here is returned
            // but is not added to RowsByName.
            for ( int i = 0; i < Rows.Count; i++ )
            {
                T tc = Rows[i];
                if ( !tc.Matches(Name) )
                    continue;

                // When the row is tied to a different expansion, a request with no expansion
                // clears the tie, and a request for another expansion logs to errorBuffer. The row
                // is returned in both cases.
                if (tc.ForExpansion != null && tc.ForExpansion != ForExpansion) {
                    if (ForExpansion == null)
                        tc.ForExpansion = null;
                    else
                        this.LogError("row named '" + Name + "' referenced in data for Expansion." + ForExpansion + " and that row was already referenced by data in Expansion." + tc.ForExpansion);  ///anywhere we're mixing data, we probably want to catch it - but allow a general DLC to override one that's not explicity the general one, as that is helpful for debugging through our engine
                }

                return tc;
            }

            if ( !CreateIfNotPresent )
            {
                // Swaps are tried only when not creating. The retry goes through the
                // three-argument overload, so it follows further swaps but always with
                // UseDefaultIfBroken false.
                if ( SwapAllowed == LookupSwapAllowed.Yes )
                {
                    if (LookupSwapTable.Swaps.ContainsKey(Name))
                        return GetRowByName(LookupSwapTable.Swaps[Name], false, ForExpansion);
                }
                // Returns DefaultRow or null, with a logged message, as ReturnFallbackOrNull
                // decides.
                return this.ReturnFallbackOrNull(Name, UseDefaultIfBroken, false);
            }

            // Creates a placeholder row whose RowIndex is Rows.Count before the add, so a table
            // with 12 rows gives the new row RowIndex 12. It is recorded in Rows, RowInternalNames
            // and RowsByName, so the next lookup hits the map.
            T t = new T();
            t.SetName(Name);
            t.ForExpansion = ForExpansion;
            t.RowIndex = Rows.Count;

            Rows.Add(t);
            RowInternalNames.Add(Name);
            RowsByName[Name] = t;

            return t;
        }

        /// <summary>
        /// There are three outcomes. With UseDefaultIfBroken and a DefaultRow, it returns that row
        /// and logs info. With UseDefaultIfBroken but no DefaultRow, or without UseDefaultIfBroken,
        /// it logs an error and returns null. SuppressComplaint silences all three messages but
        /// does not change the result.
        /// </summary>
        private T ReturnFallbackOrNull(string Name, bool UseDefaultIfBroken, bool SuppressComplaint)
        {
            string spamString = SuppressComplaint ? string.Empty : "Table " + this.GetType().Name + " was asked for record with InternalName='" + Name + "' but it's not there. If this InternalName was renamed or removed, please put it back.";
            if (UseDefaultIfBroken)
            {
                if (this.DefaultRow != null)
                {
                    if (!SuppressComplaint)
                        ZenmevelDebugging.ZenmevelDebugLog("Warning:" + spamString + "\nFallback: this table has a default fallback row, which will be used.", Verbosity.ShowAsInfo);
                    return this.DefaultRow;
                }
                else
                {
                    if (!SuppressComplaint)
                        ZenmevelDebugging.ZenmevelDebugLog("Error:" + spamString + "\nFallback: none, as there is no default fallback row in this table.", Verbosity.ShowAsError);
                    return default(T);
                }
            }
            else
            {
                if (!SuppressComplaint)
                    ZenmevelDebugging.ZenmevelDebugLog("Error:" + spamString + "\nFallback: none, as the calling code did not indicate that it's safe to use a fallback.", Verbosity.ShowAsError);
                return default(T);
            }
        }

        /// <summary>
        /// Override this method to handle loading of data from the dynamic table
        /// You should also make sure to re-get the types that were hooked up to 
        /// other tables, as those may have shifted positions, per ZenmevelDynamicTable's
        /// implementation of this.
        /// 
        /// Set AbstractGameData.CurrentLoadingGameObject = TypeDataObject inside this for
        /// the initial parse, probably.  Not on later reparses.  Maybe at some point
        /// we can allow references without parsing, but we're not going there at the 
        /// moment.
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="TypeDataObject"></param>
        /// <returns></returns>
        public virtual DelReturn RowProcessor(ZenmevelSparseLookup<string, string> Data, T TypeDataObject)
        {
            //does nothing
            return DelReturn.Continue;
        }
        /// <summary>
        /// Override this method to handle loading of data from the dynamic table.
        /// You should also make sure to re-get the types that were hooked up to 
        /// other tables, as those may have shifted positions, per ZenmevelDynamicTable's
        /// implementation of this.
        /// 
        /// Set AbstractGameData.CurrentLoadingGameObject = TypeDataObject inside this for
        /// the initial parse, probably.  Not on later reparses.  Maybe at some point
        /// we can allow references without parsing, but we're not going there at the 
        /// moment.
        /// </summary>
        /// <returns></returns>
        public virtual DelReturn NodeProcessor(ZenmevelXMLElement Data, T TypeDataObject)
        {
            //does nothing
            return DelReturn.Continue;
        }


        /// <summary>
        /// Writes 0 for null and the row's position in Rows + 1 otherwise, so position 4 is stored as 5.
        /// DeserializeByIndex subtracts the 1 again.
        /// </summary>
        public void SerializeByIndex(T TypeDataObject, ZenmevelSerializationBuffer Buffer)
        {
            // Logs instead of writing when the key is not strict or the table is not
            // index-serialized. Otherwise IndexOf gives the row's current position in the sorted
            // Rows, which is the order SerializeAllAllInternalNames writes names in. A row not in
            // Rows gives -1 + 1 = 0 and reads back as null.
            if ( !IsPrimaryKeyStrict )
                ZenmevelDebugging.ZenmevelDebugLog("Error: SerializeTo called on table without strict primary key: "+ this.GetType().Name, Verbosity.ShowAsError);
            else if ( AreSerializationsByIndex )
                Buffer.AddItem(TypeDataObject == null ? 0 : Rows.IndexOf(TypeDataObject) + 1);
            else
                ZenmevelDebugging.ZenmevelDebugLog("Error: SerializeByIndex called on table without AreSerializationsByIndex: " + this.GetType().Name, Verbosity.ShowAsError);
        }
        /// <summary>
        /// Writes the row's InternalName, or an empty string for null, which DeserializeFrom_Inner
        /// reads back as null.
        /// </summary>
        public void SerializeByInternalName(T TypeDataObject, ZenmevelSerializationBuffer Buffer)
        {
            if ( !IsPrimaryKeyStrict )
                ZenmevelDebugging.ZenmevelDebugLog("Error: SerializeTo called on table without strict primary key: "+ this.GetType().Name, Verbosity.ShowAsError);
            else
                Buffer.AddItem(TypeDataObject == null ? string.Empty : TypeDataObject.InternalName);
        }

        /// <summary>
        /// Pulls data from a buffer and compares the value to the table, returns the value if found
        /// </summary>
        /// <param name="Buffer"></param>
        /// <returns></returns>
        public T DeserializeByIndex(ZenmevelDeserializationBuffer Buffer, string PlaceOfDeserializationForDebugging)
        {
            return this.DeserializeByIndex(Buffer, false, PlaceOfDeserializationForDebugging);
        }
        /// <summary>
        /// Index-based overloads pass LookupSwapAllowed.No, so no swap is applied before the
        /// lookup. GetRowByName's own retry can still swap a name it cannot find.
        /// </summary>
        public T DeserializeByIndex(ZenmevelDeserializationBuffer Buffer, bool UseDefaultIfBroken, string PlaceOfDeserializationForDebugging)
        {
            string NameFound; // don't need - already normalized
            return this.DeserializeFrom_Inner(Buffer, out NameFound, UseDefaultIfBroken, true, LookupSwapAllowed.No, PlaceOfDeserializationForDebugging);
        }
        public T DeserializeByIndex(ZenmevelDeserializationBuffer Buffer, out string NameFound, string PlaceOfDeserializationForDebugging)
        {
            return this.DeserializeFrom_Inner(Buffer, out NameFound, false, true, LookupSwapAllowed.No, PlaceOfDeserializationForDebugging);
        }
        public T DeserializeByIndex(ZenmevelDeserializationBuffer Buffer, out string NameFound, bool UseDefaultIfBroken, string PlaceOfDeserializationForDebugging)
        {
            return this.DeserializeFrom_Inner(Buffer, out NameFound, UseDefaultIfBroken, true, LookupSwapAllowed.No, PlaceOfDeserializationForDebugging);
        }

        /// <summary>
        /// Name-based overloads allow swaps unless a SwapAllowed value is passed in.
        /// </summary>
        public T DeserializeByInternalName(ZenmevelDeserializationBuffer Buffer, string PlaceOfDeserializationForDebugging)
        {
            return this.DeserializeByInternalName(Buffer, false, PlaceOfDeserializationForDebugging);
        }
        public T DeserializeByInternalName(ZenmevelDeserializationBuffer Buffer, LookupSwapAllowed SwapAllowed, string PlaceOfDeserializationForDebugging)
        {
            string NameFound; // don't need - already normalized
            return this.DeserializeFrom_Inner(Buffer, out NameFound, false, false, SwapAllowed, PlaceOfDeserializationForDebugging);
        }
        public T DeserializeByInternalName(ZenmevelDeserializationBuffer Buffer, bool UseDefaultIfBroken, string PlaceOfDeserializationForDebugging)
        {
            string NameFound; // don't need - already normalized
            return this.DeserializeFrom_Inner(Buffer, out NameFound, UseDefaultIfBroken, false, LookupSwapAllowed.Yes, PlaceOfDeserializationForDebugging);
        }
        public T DeserializeByInternalName(ZenmevelDeserializationBuffer Buffer, out string NameFound, string PlaceOfDeserializationForDebugging)
        {
            return this.DeserializeFrom_Inner(Buffer, out NameFound, false, false, LookupSwapAllowed.Yes, PlaceOfDeserializationForDebugging);
        }
        public T DeserializeByInternalName(ZenmevelDeserializationBuffer Buffer, out string NameFound, bool UseDefaultIfBroken, string PlaceOfDeserializationForDebugging)
        {
            return this.DeserializeFrom_Inner(Buffer, out NameFound, UseDefaultIfBroken, false, LookupSwapAllowed.Yes, PlaceOfDeserializationForDebugging);
        }
        public T DeserializeByInternalName(ZenmevelDeserializationBuffer Buffer, out string NameFound, bool UseDefaultIfBroken, LookupSwapAllowed SwapAllowed, string PlaceOfDeserializationForDebugging)
        {
            return this.DeserializeFrom_Inner(Buffer, out NameFound, UseDefaultIfBroken, false, SwapAllowed, PlaceOfDeserializationForDebugging);
        }

        /// <summary>
        /// Shared reader for every Deserialize overload. It gets a name, either straight from the
        /// buffer or as a saved position mapped through rowNamesByOldIndex, applies a swap if
        /// allowed, and sets NameFound to the final name before the lookup. An empty name at any
        /// step returns null with NameFound empty.
        /// </summary>
        private T DeserializeFrom_Inner(ZenmevelDeserializationBuffer Buffer, out string NameFound, bool UseDefaultIfBroken, bool DoByIndex, LookupSwapAllowed SwapAllowed, string PlaceOfDeserializationForDebugging)
        {
            NameFound = string.Empty;
            if ( !IsPrimaryKeyStrict )
            {
                ZenmevelDebugging.ZenmevelDebugLog( "Error: DeserializeFrom called on table without strict primary key: " + this.GetType().Name + " PlaceOfDeserializationForDebugging: " + PlaceOfDeserializationForDebugging+ " From Version: " + Buffer.FromGameVersion.GetAsString(), Verbosity.ShowAsError);
                return default(T);
            }

            string Name = string.Empty;
            if (DoByIndex)
            {
                // This is only logged, and reading continues by index anyway.
                if (!AreSerializationsByIndex)
                    ZenmevelDebugging.ZenmevelDebugLog("Error: DeserializeFrom_Inner DoByIndex=true called on table without AreSerializationsByIndex: " + this.GetType().Name + " PlaceOfDeserializationForDebugging: " + PlaceOfDeserializationForDebugging + " From Version: " + Buffer.FromGameVersion.GetAsString(), Verbosity.ShowAsError);

                // Stored values are position + 1, so 0 becomes -1 and gives null, and 5 becomes 4
                // and names rowNamesByOldIndex[4]. A missing name list or an out-of-range index
                // leaves Name empty, so null is returned.
                int nameIndex = Buffer.ReadInt32() - 1; //the version with -1 indicates a null value
                if (nameIndex >= 0)
                {
                    if (rowNamesByOldIndex == null)
                        ZenmevelDebugging.ZenmevelDebugLog("Error: rowNamesByOldIndex null on table: " + this.GetType().Name + " PlaceOfDeserializationForDebugging: " + PlaceOfDeserializationForDebugging + " From Version: " + Buffer.FromGameVersion.GetAsString(), CommplainAboutRowNamesByOldIndexNullsVisibly ? Verbosity.ShowAsInfo : Verbosity.DoNotShow);
                    else if (nameIndex >= rowNamesByOldIndex.Length)
                        ZenmevelDebugging.ZenmevelDebugLog("Error: nameIndex of " + nameIndex + " larger than rowNamesByOldIndex.Length of " + rowNamesByOldIndex.Length + " on table: " + this.GetType().Name + " PlaceOfDeserializationForDebugging: " + PlaceOfDeserializationForDebugging + " From Version: " + Buffer.FromGameVersion.GetAsString(), Verbosity.ShowAsError);
                    else
                        Name = rowNamesByOldIndex[nameIndex];
                }
            }
            else
                Name = Buffer.ReadString();

            if (Name.Length <= 0)
                return default(T);

            if (SwapAllowed == LookupSwapAllowed.Yes)
            {
                if (LookupSwapTable.Swaps.ContainsKey(Name))
                    Name = LookupSwapTable.Swaps[Name];
            }

            NameFound = Name;

            // GetRowByName is called with no creation and no default fallback. A miss there
            // already logs its own not-found error, and tries a swap, before returning null.
            T valueInDict = GetRowByName(Name, false, null);
            if (valueInDict == null)
            {
                // Messages from the fallback below are silenced for saves older than the
                // configured minimum version. A buffer with no version never silences them.
                bool SuppressComplaint = Buffer.FromGameVersion == null ? false : Buffer.FromGameVersion.GetLessThan(this.MinGameVersion_Major_ToComplainAboutDeserializationIssues, this.MinGameVersion_Minor_ToComplainAboutDeserializationIssues);
                return this.ReturnFallbackOrNull(Name, UseDefaultIfBroken, SuppressComplaint);
            }

            return valueInDict;
        }

        /// <summary>
        /// Appends a line to the error buffer, which is written out only at the end of Initialize.
        /// Initialize clears the buffer at its start, so text added outside Initialize is dropped
        /// at the next Initialize.
        /// </summary>
        public void LogError(string Error)
        {
            this.errorBuffer.Add("\n").Add(Error);
        }

        /// <summary>
        /// Initialize calls these hooks in order: this one before the import, the next one after
        /// the import, and the last one after the duplicate check, the default selection and the
        /// sort.
        /// </summary>
        public virtual void DoPreInitializationLogic()
        {
            //this runs once
        }
        public virtual void DoPostInitializationLogic()
        {
            //this runs once
        }
        public virtual void DoPostInitializationAndSortingLogic()
        {
            //this runs once
        }

        /// <summary>
        /// Reports, in one error message, the rows whose HasReadData is false, such as placeholders
        /// created by GetRowByName that no XML data ever filled.
        /// </summary>
        public override void CheckForRowsReferencedButNotPopulated()
        {
            ZenmevelCharacterBuffer bigList = new ZenmevelCharacterBuffer();
            for ( int i = 0; i < this.Rows.Count; i++ )
            {
                T tc = Rows[i];
                if ( tc.HasReadData )
                    continue;
                bigList.Add("\n").Add(tc.InternalName);
            }
            if ( bigList.GetLength() > 0 )
                ZenmevelDebugging.ZenmevelDebugLog("Error: table '" + this.GetType().Name + "' does not have data for the following rows, which were referenced somewhere:" + bigList.ToString(), DebugLogDestination.ZenmevelDebugLog, false, Verbosity.ShowAsError);
        }
        /// <summary>
        /// Non-generic access for code that holds only the base type. Lookups use no creation and
        /// no fallback.
        /// </summary>
        public override ZenmevelDynamicTableRow BaseDefaultRow { get { return DefaultRow; } }
        public override ZenmevelDynamicTableRow BaseGetRowByInternalName(string InternalName)
        {
            return this.GetRowByName(InternalName, false, null);
        }    

        //Methods to fully serialize and deserialize all rows of this table
        public void SerializeAllAllInternalNames(ZenmevelSerializationBuffer Buffer)
        {
            // Writes the row count, then every InternalName in current Rows order. On load,
            // DeSerializeAllAllInternalNames must run before any DeserializeByIndex call. For
            // example, with saved names [Iron, Gold], a stored 2 reloads as Gold even if Gold sits
            // elsewhere in the new table.
            if (!AreSerializationsByIndex)
            {
                ZenmevelDebugging.ZenmevelDebugLog("Error: SerializeAllAllInternalNames called on table without AreSerializationsByIndex: " + this.GetType().Name, Verbosity.ShowAsError);
                return;
            } 
            Buffer.AddItem(this.Rows.Count);
            for (int i = 0; i < this.Rows.Count; i++)
                Buffer.AddItem(this.Rows[i].InternalName);
        }
        /// <summary>
        /// Sets up the internal rowNamesByOldIndex for later usage
        /// </summary>
        public void DeSerializeAllAllInternalNames(ZenmevelDeserializationBuffer Buffer)
        {
            if (!AreSerializationsByIndex)
            {
                ZenmevelDebugging.ZenmevelDebugLog("Error: DeSerializeAllAllInternalNames called on table without AreSerializationsByIndex: " + this.GetType().Name + " From Version: " + Buffer.FromGameVersion.GetAsString(), Verbosity.ShowAsError);
                return;
            } 
            // A count above one million aborts with an exception, treating the save as corrupt.
            // Otherwise the read names replace any earlier list, each indexed by its saved
            // position.
            int count = Buffer.ReadInt32();
            if (count > 1000000)
            {
                throw new Exception("Error: DeSerializeAllAllInternalNames said it wanted to get " + count + " rows on " + this.GetType().Name + ", which means that likely something else was wrong with the savegame prior to this.  From Version: " + Buffer.FromGameVersion.GetAsString());
            }
            rowNamesByOldIndex = new string[count];
            for (int i = 0; i < rowNamesByOldIndex.Length; i++)
                rowNamesByOldIndex[i] = Buffer.ReadString();
        }
    }
}
