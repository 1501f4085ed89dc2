/*
 * Declares two action enums. SelectTableEventAction covers actions on tables, columns, keys, where
 * clauses and mappings, and is hidden from editor browsing. UserAction is marked obsolete and is
 * kept for reading old projects.
 */
using System;
using System.ComponentModel;

namespace ZalriLio.SQLCompare.Engine
{
    /// <summary>
    /// Actions allowed on the Session object.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum SelectTableEventAction
    {
        /// <summary>
        /// Values are positional, so None through DeselectItem (0–4) are the only members whose
        /// numbers match UserAction.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        None,

        [EditorBrowsable(EditorBrowsableState.Never)]
        SelectAll,

        [EditorBrowsable(EditorBrowsableState.Never)]
        SelectItem,

        [EditorBrowsable(EditorBrowsableState.Never)]
        DeselectAll,

        [EditorBrowsable(EditorBrowsableState.Never)]
        DeselectItem,

        [EditorBrowsable(EditorBrowsableState.Never)]
        SelectColumn,
        [EditorBrowsable(EditorBrowsableState.Never)]
        DeselectColumn,


        [EditorBrowsable(EditorBrowsableState.Never)]
        UseKey,

        [EditorBrowsable(EditorBrowsableState.Never)]
        UseCustomKey,

        [EditorBrowsable(EditorBrowsableState.Never)]
        SelectColumnAsKey,

        [EditorBrowsable(EditorBrowsableState.Never)]
        DeselectColumnAsKey,

        [EditorBrowsable(EditorBrowsableState.Never)]
        SetLeftWhereClause,

        [EditorBrowsable(EditorBrowsableState.Never)]
        SetRightWhereClause,

        [EditorBrowsable(EditorBrowsableState.Never)]
        MapTables,

        [EditorBrowsable(EditorBrowsableState.Never)]
        UnmapTables,

        [EditorBrowsable(EditorBrowsableState.Never)]
        MapColumn,

        [EditorBrowsable(EditorBrowsableState.Never)]
        UnmapColumns,


        /// <summary>
        /// MapOwners and UnmapOwners are 17 and 18 here but 7 and 8 in UserAction, so casting
        /// between the enums by number mismatches them.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        MapOwners,

        [EditorBrowsable(EditorBrowsableState.Never)]
        UnmapOwners,
    }

    /// <summary>
    /// Actions allowed for the interface.
    /// </summary>
    [Obsolete("This should only be used when deserializing old SC projects")]
    public enum UserAction
    {
        None,

        SelectAll,

        SelectItem,

        DeselectAll,

        DeselectItem,

        /// <summary>
        /// The group and object-type actions have no counterpart in SelectTableEventAction.
        /// </summary>
        DeselectGroup,

        SelectGroup,

        MapOwners,

        UnmapOwners,

        SelectObjectType,

        DeselectObjectType
    }
}
