/*
 * Builds the cell content that the synchronization page's data-grid templates produce. Each
 * template object carries a parentValues array, and its LoadDataTemplate either returns a Switch
 * bound to Status or calls CreateStatusCell with one binding path. CreateStatusCell wraps a bound
 * Label in a Grid whose style FindStyle looks up, first in the parent elements and then in the
 * application resources. Because that lookup iterates parentValues, it must be set before a
 * status-cell template is loaded.
 */
namespace DrameVia.Views {
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using Plugin.Geolocator;
    using Telerik.Data.Core;
    using Telerik.XamarinForms.Common.Data;
    using Telerik.XamarinForms.DataGrid;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    public partial class SynchronizationPage : DrameVia.Controls.CommonToolbarPage {
        
        /// <summary>
        /// Returns the first match found while walking parentValues in array order, so an earlier
        /// entry wins over later ones and over the application. Entries that are not
        /// VisualElements, or that have no resources, are skipped. A found value that is not a
        /// Style makes the cast throw InvalidCastException.
        /// </summary>
        private static Style FindStyle(object[] parentValues, string key) {
            foreach (object parent in parentValues) {
                VisualElement element = parent as VisualElement;
                object value;
                if (element != null && element.Resources != null && element.Resources.TryGetValue(key, out value)) {
                    return (Style)value;
                }
            }
            object applicationValue;
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out applicationValue)) {
                return (Style)applicationValue;
            }
            // Reached only when neither any parent nor the application defines the key, so a
            // missing style stops cell creation with an exception.
            throw new KeyNotFoundException(string.Format("StaticResource not found for key {0}", key));
        }
        
        private static Grid CreateStatusCell(object[] parentValues, string bindingPath) {
            Label cellLabel = new Label();
            Grid grid = new Grid();
            grid.Style = FindStyle(parentValues, "StatusGridStyle");
            grid.Margin = new Thickness(2, 2, 2, 2);
            // Because the Grid is input-transparent, neither it nor its label takes taps; input
            // goes to whatever lies behind the cell.
            grid.InputTransparent = true;
            // The path is resolved against the cell's inherited BindingContext, so "vCanal" reads
            // the vCanal property of that object.
            cellLabel.SetBinding(Label.TextProperty, bindingPath);
            grid.Children.Add(cellLabel);
            return grid;
        }
        
        private sealed partial class SendMessageTemplate {
            internal object[] parentValues;
            
            internal object LoadDataTemplate() {
                return CreateStatusCell(parentValues, "SendMessage");
            }
        }
        
        private sealed class StatusSwitchTemplate {
            
            internal object[] parentValues;
            
            internal SynchronizationPage root;
            
            public StatusSwitchTemplate() {
            }
            internal object LoadDataTemplate() {
                // This cell does no style lookup, so this template never reads parentValues.
                Switch statusSwitch = new Switch();
                statusSwitch.SetBinding(Switch.IsToggledProperty, "Status");
                statusSwitch.Margin = new Thickness(0, 5, 0, 5);
                return statusSwitch;
            }
        }
        
        private sealed class CanalTemplate {
            
            internal object[] parentValues;
            
            internal SynchronizationPage root;
            
            public CanalTemplate() {
            }
            internal object LoadDataTemplate() {
                return CreateStatusCell(parentValues, "vCanal");
            }
        }
        
        private sealed class NameProjectTemplate {
            
            internal object[] parentValues;
            
            internal SynchronizationPage root;
            
            public NameProjectTemplate() {
            }
            internal object LoadDataTemplate() {
                return CreateStatusCell(parentValues, "vNameProject");
            }
        }
        
        private sealed class NameProspectoTemplate {
            
            internal object[] parentValues;
            
            internal SynchronizationPage root;
            
            public NameProspectoTemplate() {
            }
            internal object LoadDataTemplate() {
                return CreateStatusCell(parentValues, "vNameProspecto");
            }
        }
        
        private sealed class UsuarioCreacionTemplate {
            
            internal object[] parentValues;
            
            internal SynchronizationPage root;
            
            public UsuarioCreacionTemplate() {
            }
            internal object LoadDataTemplate() {
                return CreateStatusCell(parentValues, "vUsuarioCreacion");
            }
        }
        
        private sealed partial class ColumnTemplate {
            
            internal object[] parentValues;
            
            internal SynchronizationPage root;
            
            public ColumnTemplate() {
            }
        }
    }
}
