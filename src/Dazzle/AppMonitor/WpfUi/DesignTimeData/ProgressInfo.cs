using Dazzle.Model;

namespace Dazzle.AppMonitor.WpfUi.DesignTimeData
{
    public class ProgressInfo : ObservableBase, IProgressInfo, IDbDump
    {
        /// <summary>
        /// The cancel and retry commands are empty, so invoking them from the designer changes no
        /// state.
        /// </summary>
        public void CancelAllErrors()
        {
        }

        public void CancelAllErrorsStatusOnly()
        {
        }

        public void Retry()
        {
        }

        public void Cancel()
        {
        }

        private double percentage;
        public double Percentage
        {
            get { return percentage; }
            set { SetProperty(ref percentage, value); }
        }

        private bool inProgress;
        public bool InProgress
        {
            get { return inProgress; }
            set { SetProperty(ref inProgress, value); }
        }

        private ProgressErrorType errorType;
        public ProgressErrorType ErrorType
        {
            get { return errorType; }
            // Unlike Percentage and InProgress, this setter notifies on every assignment, even one
            // repeating the current value; Job does the same.
            set
            {
                errorType = value;
                NotifyPropertyChanged();
            }
        }

        private JobType job;
        public JobType Job
        {
            get { return job; }
            set
            {
                job = value;
                NotifyPropertyChanged();
            }
        }
    }
}
