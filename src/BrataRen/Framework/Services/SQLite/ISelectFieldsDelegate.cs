/*
 * Receives the field list built by an ISelectFields scope.
 */
using System;
namespace BrataRen.Framework.Services.SQLite
{
    public interface ISelectFieldsDelegate
    {
        void ApplySelectFields(Type sender, string[] fields);
    }
}
