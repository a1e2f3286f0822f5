using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.General;
using DrameVia.Models.Seguridad;
using System;
using System.Collections.Generic;

namespace DrameVia.Common
{
    /// <summary>
    /// Session-wide static state shared by every page; values persist until reassigned and start
    /// out null or false.
    /// </summary>
    public class Variables
    {
        public static readonly string AppName = "APP PELBEFEN";

        public static SistemaUsuarioEnt CurrentUsuario;
        public static SedeEnt CurrentSede;
        public static ProyectoEnt CurrentProyecto;
        public static string CurrentPage;

        public static List<ProyectoEnt> Proyectos;
        public static List<Guid> ProyectosID;

        /// <summary>
        /// Set by callers to record whether the server is reachable.
        /// </summary>
        public static bool OnLine;
        public static DataServerSeguridad CurrentSeguridad;

        public static Language language;
        public static Idiomas Idiomas;
        public static string currentLanguageAv;

        public static string IpAddress;
        public static string DeviceName;

        /// <summary>
        /// SendTask values of a channel send. Both are -2: the channel is posted with its full
        /// child lists, so a removed row is simply missing from the list (-3 would delete the
        /// whole channel).
        /// </summary>
        public enum SendTask
        {
            Modify = -2,
            PurgeRegister = -2,
        }
    }
}
