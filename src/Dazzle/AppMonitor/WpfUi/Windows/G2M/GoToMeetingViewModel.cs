/*
 * Backs the prompt dialog: it exposes panel visibility, product-specific text and commands that
 * the view binds to, based on a product and a prompt mode fixed at construction. The view is held
 * only as IGoToMeetingPrompt, so the close commands can set its result and close it without
 * depending on the Window type. The action that opens the product's web page is chosen once in the
 * constructor and runs the configured web browser. Each command property builds a new
 * DelegateCommand every time it is read.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Dazzle.AppMonitor.Control;
using Dazzle.AppMonitor.WpfUi.ViewModel;
using Dazzle.AppMonitor.WpfUi.Windows.G2M;

namespace Dazzle.AppMonitor.WpfUi.Windows.G2M
{
    using System.Diagnostics;

    using Dazzle.Model;

    public class GoToMeetingViewModel
    {
        private readonly IGoToMeetingPrompt view;
        private readonly ObrotroOnlineProduct product;

        private readonly ObrotroOnlinePromptMode mode;

        private readonly Action showURLAction;

        public GoToMeetingViewModel(IGoToMeetingPrompt view, ObrotroOnlineProduct product, ObrotroOnlinePromptMode mode)
        {
            this.view = view;
            this.product = product;
            this.mode = mode;
            // Chosen here once, because product never changes afterwards; OpenURLCommand only
            // invokes the stored action.
            this.showURLAction = GetShowURLAction(product);
        }

        private const string GTM_URL = @"http://www.gotomeeting.com/fec/ctxs/receiver/g2m";

        private const string GTT_URL = @"https://www.gotomeeting.com/s/ctxs/receiver/g2t";

        private const string GTW_URL = @"https://www.gotomeeting.com/s/ctxs/receiver/g2w";

        /// <summary>
        /// Only the two named cases pick their own page; GoToMeeting and any undefined cast value
        /// fall through to the default.
        /// </summary>
        private static Action GetShowURLAction(ObrotroOnlineProduct product)
        {
            string url;
            switch (product)
            {
                case ObrotroOnlineProduct.GoToWebinar:
                    url = GTW_URL;
                    break;
                case ObrotroOnlineProduct.GoToTraining:
                    url = GTT_URL;
                    break;
                default:
                    url = GTM_URL;
                    break;
            }

            // The lambda captures url, so no process starts until the command runs;
            // Config.WebBrowser is the program and the URL is its argument.
            return () => Process.Start(Config.WebBrowser, url);
        }

        public Visibility CorporateVisibility
        {
            get
            {
                // At most one of the two panels shows: CorporateAccount shows this one, FreeTrial
                // shows the other, and any other mode collapses both.
                return (mode == ObrotroOnlinePromptMode.CorporateAccount) ?
                    Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility FreeTrialVisibility
        {
            get
            {
                return (mode == ObrotroOnlinePromptMode.FreeTrial) ?
                    Visibility.Visible : Visibility.Collapsed;
            }
        }

        public string MustHaveString
        {
            get
            {
                // An out-of-range product value gets the same text as GoToMeeting.
                switch (product)
                {
                    case ObrotroOnlineProduct.GoToMeeting: 
                        return GoToMeetingResource.MustHaveGoToMeeting;
                    case ObrotroOnlineProduct.GoToTraining:
                        return GoToMeetingResource.MustHaveGoToTraining;
                    case ObrotroOnlineProduct.GoToWebinar:
                        return GoToMeetingResource.MustHaveGoToWebinar;
                    default:
                        return GoToMeetingResource.MustHaveGoToMeeting;
                }

            }
        }

        public string AddNowString
        {
            get
            {
                // Uses the same product mapping and fallback as MustHaveString.
                switch (product)
                {
                    case ObrotroOnlineProduct.GoToMeeting:
                        return GoToMeetingResource.AddGoToMeeting;
                    case ObrotroOnlineProduct.GoToTraining:
                        return GoToMeetingResource.AddGoToTraining;
                    case ObrotroOnlineProduct.GoToWebinar:
                        return GoToMeetingResource.AddGoToWebinar;

                    default:
                        return GoToMeetingResource.AddGoToMeeting;
                }
            }
        }

        public ICommand AddNowCommand
        {
            // Closes with true, so the caller's ShowDialog reports that the user chose to
            // continue; CancelCommand closes with false.
            get { return GetCloseCommand(true); }
        }

        public ICommand CancelCommand
        {
            get { return GetCloseCommand(false); }
        }

        public ICommand OpenURLCommand
        {
            get
            {
                // The stored action is read when the command executes, not when the property is
                // read.
                return new DelegateCommand(() => this.showURLAction());
            }
        }

        private ICommand GetCloseCommand(bool result)
        {
            return new DelegateCommand(() =>
                   {
                       // The result is set before Close, so the value is already recorded when the
                       // modal call returns.
                       view.DialogResult = result;
                       view.Close();
                   });
        }
    }
}
