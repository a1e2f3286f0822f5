/*
 * Describes one menu entry; unless TargetType is changed, it points at MenuMasterPage.
 */
using DrameVia.Views;
using System;

namespace DrameVia.Controls
{
    public class MasterPageMenuItem
    {
        public MasterPageMenuItem()
        {
            TargetType = typeof(MenuMasterPage);
        }
        public int Id { get; set; }
        public string Title { get; set; }

        public Type TargetType { get; set; }
    }
}
