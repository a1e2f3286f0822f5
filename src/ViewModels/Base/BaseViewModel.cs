using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SQLite;
using Xamarin.Forms;

namespace DrameVia.ViewModels.Base
{
    /// <summary>
    /// Base of the view models (and of the entities that are also view models): the page it serves,
    /// busy flags, title and change notification.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        protected Page page;

        public BaseViewModel()
        {
        }

        public BaseViewModel(Page page)
        {
            this.page = page;
        }

        [Ignore, JsonIgnore]
        public Page Page => page;

        bool isBusy;
        [Ignore, JsonIgnore]
        public bool IsBusy
        {
            get => isBusy;
            set => SetProperty(ref isBusy, value);
        }

        bool isBusyPopUp;
        [Ignore, JsonIgnore]
        public bool IsBusyPopUp
        {
            get => isBusyPopUp;
            set => SetProperty(ref isBusyPopUp, value);
        }

        string isBusyMessage;
        [Ignore, JsonIgnore]
        public string IsBusyMessage
        {
            get => isBusyMessage;
            set => SetProperty(ref isBusyMessage, value);
        }

        /// <summary>
        /// Hides the busy popup, shows the validation message and returns false (for validations
        /// that stop at their first failure).
        /// </summary>
        protected async Task<bool> AlertaValidacion(string mensaje)
        {
            IsBusyPopUp = false;
            await page.DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, mensaje, Helpers.Idiomas.MsgOk);
            return false;
        }

        /// <summary>
        /// The drill-hole interval screens log only on a hole with a collar and a survey; the
        /// first one missing is reported (busy popup hidden) and false returned.
        /// </summary>
        protected async Task<bool> ValidateCollarSurvey(List<Models.SondajeCollarEnt> lstCollar, List<Models.SondajeSurveyEnt> lstSurvey)
        {
            if (lstCollar.Count == 0)
            {
                IsBusyPopUp = false;
                await page.DisplayAlert(Helpers.Idiomas.TitPelbefenRegistro, string.Format(Helpers.Idiomas.MsgValidaFaltaRegistro, Helpers.Idiomas.TitCollar), Helpers.Idiomas.MsgOk);
                return false;
            }
            if (lstSurvey.Count == 0)
            {
                IsBusyPopUp = false;
                await page.DisplayAlert(Helpers.Idiomas.TitPelbefenRegistro, string.Format(Helpers.Idiomas.MsgValidaFaltaRegistro, Helpers.Idiomas.TitSurvey), Helpers.Idiomas.MsgOk);
                return false;
            }
            return true;
        }

        string title;
        [Ignore, JsonIgnore]
        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        public virtual void OnAppearing(object navigationContext)
        {
        }

        public void OnAppearing() => OnAppearing(null);

        public virtual void OnDisappearing()
        {
        }

        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "")
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;
            backingStore = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
