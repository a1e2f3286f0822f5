/*
 * Builds the list of SedeEnt records from an XML file embedded in the app assembly, copies a
 * database file out to external storage, and writes given bytes to a named file. Each method
 * catches every exception and reports failure through its return value (null or false) rather than
 * throwing, so callers must check the result.
 */
using DrameVia.Models.General;
using DrameVia.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace DrameVia.Common
{
    public class DataLoader
    {
        public List<SedeEnt> LoadXmlSedes()
        {
            try
            {
                // The assembly that holds LoginViewModel carries the embedded resource. If the
                // resource name does not match exactly, GetManifestResourceStream returns null,
                // Load throws, and the method returns null.
                var assembly = typeof(LoginViewModel).GetTypeInfo().Assembly;
                Stream xmlStream = assembly.GetManifestResourceStream("DrameVia.Data.Sedes.xml");
                XDocument doc = XDocument.Load(xmlStream);

                // Each Sede element at any depth becomes one SedeEnt. A missing attribute or a
                // non-integer id throws, so the caller gets null rather than a partial list.
                return (from s in doc.Descendants("Sede")
                        select new SedeEnt
                        {
                            iIdSede = int.Parse(s.Attribute("iIdSede").Value),
                            iIdPais = int.Parse(s.Attribute("iIdPais").Value),
                            vAbreviatura = s.Attribute("vAbreviatura").Value,
                            vDescripcion = s.Attribute("vDescripcion").Value,
                            vCadena = s.Attribute("vCadena").Value,
                            vCadenaSeguridad = s.Attribute("vCadenaSeguridad").Value
                        }).ToList();
            }
            catch (Exception)
            {

                return null;
            }
        }

        // save a copy on internal storage
        public bool ExportDatabase(string databasePath)
        {

            try
            {
                var bytes = File.ReadAllBytes(databasePath);

                // The copy's name adds the current Sede's abbreviation and the current local time
                // parts. Variables.CurrentSede must be set; any failure here or in the read
                // returns false.
                File.WriteAllBytes($"/sdcard/BK_BD_PELBEFEN_{Variables.CurrentSede.vAbreviatura}_{DateTime.Now.Year}{DateTime.Now.Month}{DateTime.Now.Day}{DateTime.Now.Hour}{DateTime.Now.Minute}{DateTime.Now.Second}.db3", bytes);
                return true;
            }
            catch (Exception)
            {
                return false;
            }

        }

        public bool ImportDatabase(string fileCopyName, byte[] dbData)
        {
            try
            {
                // After this block the file holds exactly dbData; any I/O error returns false.
                if (File.Exists(fileCopyName))
                {
                    File.Delete(fileCopyName);
                }

                File.WriteAllBytes(fileCopyName, dbData);
                return true;

            }
            catch (Exception)
            {

                return false;
            }

        }


    }
}
