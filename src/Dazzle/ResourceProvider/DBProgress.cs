/*
 * Turns a resource's subscription state into progress for the DB job. While the resource is
 * logically subscribed it reports 50 percent and in progress; otherwise it reports 0 and not in
 * progress. It re-evaluates on every change event of the resource, and its error, retry and cancel
 * members do nothing.
 */
using System;
using Dazzle.Model;
using System.Xml;
using System.Windows;
using System.ComponentModel;

namespace Dazzle.ResourceProvider
{
    public class DBProgress : IProgressInfo, INotifyPropertyChanged, IDbDump
    {
        private double percentage;
        private bool inProgress;
        /// <summary>
        /// The first evaluation runs before anyone can subscribe to PropertyChanged, so it only
        /// sets the fields.
        /// </summary>
        public DBProgress(IResource r)
        {
            // The handler ignores the event arguments and rereads State, so any property change of
            // the resource triggers a re-evaluation; a null resource throws here.
            r.PropertyChanged += new PropertyChangedEventHandler(r_PropertyChanged);
            // Starts from the resource's present state.
            r_PropertyChanged(r, null);
        }        

        void r_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IResource r = sender as IResource;
            if (SubscriptionStateUtils.IsLogicallySubscribed(r.State))
            {
                InProgress = true;
                Percentage = 50;
            }
            else
            {
                InProgress = false;
                Percentage = 0;
            }
        }

        public JobType Job
        {
            get { return JobType.DB; }
        }

        /// <summary>
        /// Raises PropertyChanged only when the value actually changes.
        /// </summary>
        public double Percentage
        {
            get { return percentage; }
            set
            {
                if (percentage != value)
                {
                    percentage = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("Percentage"));
                    }
                }
            }
        }

        public bool InProgress
        {
            get { return inProgress; }
            set {
                if (inProgress != value)
                {
                    inProgress = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("InProgress"));
                    }
                }
            }
        }

        public ProgressErrorType ErrorType
        {
            get { return ProgressErrorType.NoError; }
        }

        public void CancelAllErrors() { }
        public void Retry() { }
        public void Cancel() { }
        public void CancelAllErrorsStatusOnly() { }

        public event PropertyChangedEventHandler PropertyChanged;
        public void DbDumpChild(XmlElement parent, string options)
        {
            XmlElement e = Utils.AppendChild(parent, "DBProgress");
            DbDumpSelf(e, options);
        }

        /// <summary>
        /// Percentage and InProgress are written with current-culture ToString. On any exception,
        /// an Exception element holding the message is added after whatever was already written.
        /// </summary>
        public void DbDumpSelf(XmlElement e, string options)
        {
            try
            {
                Utils.AppendChild(e, "Percentage").InnerText = Percentage.ToString();
                Utils.AppendChild(e, "Job").InnerText = Enum.GetName(typeof(JobType), Job);
                Utils.AppendChild(e, "InProgress").InnerText = InProgress.ToString();
            }
            catch (Exception ex)
            {
                Utils.AppendChild(e, "Exception").InnerText = ex.Message;
            }
        }
    }
}
