/*
 * Declares the typed Properties table of NodeSystem, which holds one row per property with its ID,
 * name, parent, control and data type, limits, initial value, flags such as Enabled, Visible and
 * Inheritable, and its mapping and output settings. The constructor names the table and runs
 * InitClass. NodeSystem finds this table by the name "Properties" and links its PropertyID column
 * to PropertyLanguages.
 */
#pragma warning disable 1591

namespace Shared {
    
    
    public partial class NodeSystem {
        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        [global::System.Diagnostics.DebuggerStepThroughAttribute()]
        public partial class PropertiesDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable {
            
            /// <summary>
            /// Each field holds one column of this table. NodeSystem links PropertyID to
            /// PropertyLanguages.PLID, so deleting a property, or changing its PropertyID, cascades
            /// to its translations.
            /// </summary>
            private global::System.Data.DataColumn columnPropertyID;
            
            private global::System.Data.DataColumn columnPropertyName;
            
            private global::System.Data.DataColumn columnPropertyParent;
            
            private global::System.Data.DataColumn columnControlTypeID;
            
            private global::System.Data.DataColumn columnDataTypeID;
            
            private global::System.Data.DataColumn columnMinValue;
            
            private global::System.Data.DataColumn columnMaxValue;
            
            private global::System.Data.DataColumn columnInitialValue;
            
            private global::System.Data.DataColumn columnEnabled;
            
            private global::System.Data.DataColumn columnVisible;
            
            private global::System.Data.DataColumn columnHasCheckBox;
            
            private global::System.Data.DataColumn columnAlternateArguments;
            
            private global::System.Data.DataColumn columnInheritable;
            
            private global::System.Data.DataColumn columnNewLine;
            
            private global::System.Data.DataColumn columnHasLabel;
            
            private global::System.Data.DataColumn columnMappingStylePath;
            
            private global::System.Data.DataColumn columnArguments;
            
            private global::System.Data.DataColumn columnOutputName;
            
            private global::System.Data.DataColumn columnDynamicContent;
            
            private global::System.Data.DataColumn columnRelatedProperty;
            
            private global::System.Data.DataColumn columnIsDefaultProperty;

            /// <summary>
            /// The name passed to the base constructor must stay "Properties". NodeSystem looks the
            /// table up by that name when deserializing and in InitVars, and would otherwise leave
            /// its typed field null.
            /// </summary>
            internal PropertiesDataTable() : 
                    base("Properties") {
                this.InitClass();
            }

            /// <summary>
            /// These fields hold the delegates for notifications raised before and after a row is
            /// changed or deleted.
            /// </summary>
            private PropertiesRowChangeEventHandler propertiesRowChangingHandler;

            private PropertiesRowChangeEventHandler propertiesRowChangedHandler;

            private PropertiesRowChangeEventHandler propertiesRowDeletingHandler;

            private PropertiesRowChangeEventHandler propertiesRowDeletedHandler;
        }
    }
}

#pragma warning restore 1591
