/*
 * Serializable row of UpdateField entries plus a doInsertRow flag, stored by Unity through its
 * public fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.Framework.Services.SQLite.Example
{
    [Serializable]
    public struct UpdateRow
    {
        public List<UpdateField> fields;
        public bool doInsertRow;
    }
}
