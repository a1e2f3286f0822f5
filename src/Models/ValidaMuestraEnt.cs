/*
 * Collects the fields used when validating a sample: table, lab certificate, sample type, sample
 * name, channel, hole and dispatch, each as text and as an id, plus sede, depth range and a
 * found-in-database flag. All values live in private backing fields behind PascalCase properties
 * that only read and write them.
 */
using System;

namespace DrameVia.Models
{
    public class ValidaMuestraEnt
    {
        /// <summary>
        /// Text fields start as empty strings, so a new instance returns non-null strings until a
        /// caller sets one to null.
        /// </summary>
        private string vTabla = string.Empty;
        private string vCertificadoLaboratorio = string.Empty;
        private string vTipoMuestra = string.Empty;
        private string vMuestra = string.Empty;
        private string vCanal = string.Empty;
        private string vSondaje = string.Empty;
        private string vDespacho= string.Empty;

        /// <summary>
        /// Ids and depths start as null, letting callers tell "not resolved" apart from any real
        /// value.
        /// </summary>
        private long? iIdSede = null;
        private Guid? iIdMuestra = null;
        /// <summary>
        /// The sample type id is a nullable long, while the sample, channel, hole and dispatch ids
        /// are Guids.
        /// </summary>
        private long? iIdTipoMuestra = null;
        private double? fDesde = null;
        private double? fHasta = null;

        private Guid? iIdCanal = null;
        private Guid? iIdSondaje = null;
        private Guid? iIdDespacho = null;

        /// <summary>
        /// Starts false, and only a caller's assignment turns it true.
        /// </summary>
        private bool bExisteMuestraenBD = false;

        /// <summary>
        /// Each property passes straight through to the field of the same name with the first
        /// letter lowered, with no validation or conversion.
        /// </summary>
        public long? IIdSede { get { return iIdSede; } set { iIdSede = value; } }
        public string VTabla { get { return vTabla; } set { vTabla = value; } }
        public string VCertificadoLaboratorio { get { return vCertificadoLaboratorio; } set { vCertificadoLaboratorio = value; } }
        public Guid? IIdMuestra { get { return iIdMuestra; } set { iIdMuestra = value; } }
        public long? IIdTipoMuestra { get { return iIdTipoMuestra; } set { iIdTipoMuestra = value; } }
        public string VTipoMuestra { get { return vTipoMuestra; } set { vTipoMuestra = value; } }
        public string VMuestra { get { return vMuestra; } set { vMuestra = value; } }
        public double? FDesde { get { return fDesde; } set { fDesde = value; } }
        public double? FHasta { get { return fHasta; } set { fHasta = value; } }
        public string VCanal { get { return vCanal; } set { vCanal = value; } }
        public Guid? IIdCanal { get { return iIdCanal; } set { iIdCanal = value; } }
        public string VSondaje { get { return vSondaje; } set { vSondaje = value; } }
        public Guid? IIdSondaje { get { return iIdSondaje; } set { iIdSondaje = value; } }
        public bool BExisteMuestraenBD { get { return bExisteMuestraenBD; } set { bExisteMuestraenBD = value; } }

        public string VDespacho { get { return vDespacho; } set { vDespacho = value; } }
        public Guid? IIdDespacho { get { return iIdDespacho; } set { iIdDespacho = value; } }
    }
}
