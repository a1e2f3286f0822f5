/*
 * Static checks used when recording dispatches: whether a sample number falls inside any range,
 * whether a control sample code exists as a duplicate or as a standard, and how many ranges and
 * samples a range list holds.
 */
using DrameVia.Models;
using DrameVia.Models.General;
using DrameVia.Models.Geologia;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace DrameVia.Common
{
    public class Validation
    {
        public static bool OnValidaRangos( long? iMuestra, List<DespachoTramoEnt> tramos)
        {
            var response = false;

            foreach (var item in tramos)
            {
                // Both ends are inclusive, so with iDesde 100 and iHasta 105, sample 105 matches;
                // a null iMuestra never matches, and an empty list gives false.
                if ( item.iDesde <= iMuestra  && item.iHasta >= iMuestra)
                { 
                    response = true;
                }
                    
            }


            return response; ;
        }

        public static bool ExisteMuestraQaQcDuplicado(string vMuestra, List<MuestraControlEnt> muestrasControl)
        {

            // Controls with no subtype id count as duplicates, and the code must match exactly,
            // including case.
            if (muestrasControl
                .Where(x => x.iIdSubTipoMuestraControl == null) //DUPLICADA
                .ToList().Where(x => x.vMuestraControl == vMuestra) .FirstOrDefault() != null)
                return true;

            return false;


        }

        public static bool ExisteMuestraQaQcEstandar(string vMuestra, List<MuestraControlEnt> muestrasControl)
        {

            // Controls that have a subtype id count as standards.
            if (muestrasControl
                .Where(x => x.iIdSubTipoMuestraControl != null) //ESTANDAR
                .ToList().Where(x => x.vMuestraControl == vMuestra).FirstOrDefault() != null)
                return true;

            return false;
        }

        public static long OnObtenerNroSaco(List<DespachoTramoEnt> tramos)
        {
            // Counts entries that are distinct by the type's equality.
            return tramos.Distinct().Count();
        }

        public static long OnObtenerNroMuestras(List<DespachoTramoEnt> tramos)
        {
            long MuestraGeneradas = 0;

            foreach (var item in tramos)
            {
                // Each range counts both ends, so 100 to 105 adds 6.
                MuestraGeneradas = MuestraGeneradas + (item.iHasta - item.iDesde + 1 ); 
            }

            return MuestraGeneradas;
        }

    }

 
}
