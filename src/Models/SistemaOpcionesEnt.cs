/*
 * Maps SistemaOpciones rows, each holding an option id, a parent option id and the option text; no
 * property is marked PrimaryKey.
 */
using System;
using SQLite;
namespace DrameVia.Models
{
    [Table("SistemaOpciones")]
    public class SistemaOpcionesEnt
    {
        public Int64 idOpcion { get; set; }
        public Int64 idPadre { get; set; }
        public string opcion { get; set; }
    }
}
