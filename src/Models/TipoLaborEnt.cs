/*
 * Represents a labor type whose only member is a nullable Guid id, serialized by Json.NET under
 * the key IIdTipoLabor.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace DrameVia.Models
{
    [Table("TipoLabor")]
    public class TipoLaborEnt
    {
        /// <summary>
        /// This is a public field, not a property; the JsonProperty attribute fixes its JSON name
        /// regardless of the C# casing.
        /// </summary>
        [JsonProperty(PropertyName = "IIdTipoLabor")]
        public Guid? iIdTipoLabor;
    }
}
