#pragma warning disable 1591

namespace Briradex.DynamicRetail.PosForm
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Drawing.Drawing2D;
    using System.Globalization;
    using System.Runtime.Versioning;
    using System.Windows;
    using System.Windows.Forms.Integration;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    using System.Xaml;


    /// <summary>
    /// Interaction logic for StatusBarControl.xaml.
    /// </summary>
    public sealed partial class StatusBarControl : UserControl, IDisposable
    {
        DispatcherTimer timer =  null;

        /// <summary>
        /// Initializes a new instance of the StatusBarControl class.
        /// </summary>
        public StatusBarControl()
        {
            this.InitializeComponent();
            StartTimer();
        }

        private void TimerTick(object sender, EventArgs e)
        {
            UpdateTimeControl();
        }

        /// <summary>
        /// Update time label in the status bar.
        /// </summary>
        private void UpdateTimeControl()
        {
            //If Timer is removed, start it again.
            StartTimer();

            // "f" shows minutes but no seconds, so the text changes about once a minute even
            // though the timer ticks every second.
            string dateStr = DateTime.Now.ToString("f", CultureInfo.CurrentCulture);
            // Content is only assigned when the text differs, so most ticks leave the label
            // untouched.
            if (dateStr != (string)_DateTime.Content)
            {
                _DateTime.Content = dateStr;
            }
        }

        /// <summary>
        /// Update the document type in the status bar.
        /// </summary>
        /// <param name="documentType">The new document type to display on the status bar.</param>
        public void UpdateDocumentType(string documentType)
        {
            _DocumentType.Content = documentType;
        }

        /// <summary>
        /// Update the document number in the status bar.
        /// </summary>
        /// <param name="documentNumber">The new document number to display on the status bar.</param>
        public void UpdateDocumentNumber(string documentNumber)
        {
            _DocumentNumber.Content = documentNumber;
        }

        /// <summary>
        /// Update the customer name in the status bar.
        /// </summary>
        /// <param name="customer">The new customer name to display on the status bar.</param>
        public void UpdateCustomer(string customer)
        {
            _Customer.Content = customer;
        }

        /// <summary>
        /// Update the cashier name in the status bar.
        /// </summary>
        /// <param name="cashier">The new cashier name to display on the status bar.</param>
        public void UpdateCashier(string cashier)
        {
            _Cashier.Content = cashier;
        }

        /// <summary>
        /// Add a label with the provided name.
        /// </summary>
        /// This functionality has not been designed for production use, it has no support if used
        /// and is therefore only for internal development purposes.
        /// <param name="labelName">Name of the label to add.</param>
        /// <returns>New added label or existing label if there already is a label with  the name provided.</returns>
        public Label AddLabel(string labelName)
        {
            // Only labels placed directly in the status bar are matched, so the company and clock
            // labels inside the right panel are never returned. A name matching a built-in label
            // such as "_Customer" returns that label.
            foreach (object item in _StatusBar.Items)
            {
                Label lbl = item as Label;
                if (lbl != null)
                {
                    if (lbl.Name == labelName)
                    {
                        // A repeated name reuses the existing label, so no duplicate is added.
                        return lbl;  //Already existing.
                    }
                }
            }

            Separator s = new Separator();
            // The last item is the right-hand panel, so inserting at Count - 1 keeps new fields
            // left of the company name and clock. The separator goes in first, giving separator
            // then label.
            _StatusBar.Items.Insert(_StatusBar.Items.Count - 1, s);
            Label newLabel = new Label();
            newLabel.Name = labelName;
            newLabel.MinWidth = 60;
            _StatusBar.Items.Insert(_StatusBar.Items.Count - 1, newLabel);

            return newLabel;
        }

        /// <summary>
        /// Update or add a label in the status bar.
        /// </summary>
        /// This functionality has not been designed for production use, it has no support if used
        /// and is therefore only for internal development purposes.
        /// <param name="labelName">Name of the label to update or add.</param>
        /// <param name="content">The new content of the label.</param>
        public void UpdateLabel(string labelName, object content)
        {
            Label lbl = this.AddLabel(labelName);
            lbl.Content = content;
        }

        /// <summary>
        /// Get or set the name of the company.
        /// </summary>
        public string CompanyName
        {
            get
            {
                // Null content reads as an empty string. Content that is not a string reads as
                // null.
                return _CompanyName.Content != null ? _CompanyName.Content as string : "";
            }

            set
            {
                _CompanyName.Content = value;
            }
        }

		public bool UpdateStatusBar(StatusBarUpdateInfo updateInfo)
        {
            if (updateInfo == null)
            {
                throw new ArgumentNullException("updateInfo");
            }

            bool ret = true;
            this.UpdateTimeControl();

            // Extra fields are applied before the fixed ones.
            foreach (KeyValuePair<string, object> item in updateInfo.Elements)
            {
                this.UpdateLabel(item.Key, item.Value);
            }

            this.UpdateCustomer(updateInfo.Customer);
            this.UpdateCashier(updateInfo.Cashier);
            this.UpdateDocumentType(updateInfo.DocumentType);
            this.UpdateDocumentNumber(updateInfo.DocumentNumber);

            // The result is always true. Failures surface only as exceptions.
            return ret;
        }	

        private void StartTimer()
        {
            if (timer == null)
            {
                // A DispatcherTimer ticks on the thread that created it, here the control's UI
                // thread, so TimerTick can write to the labels directly.
                timer = new DispatcherTimer(DispatcherPriority.Normal);
                timer.Tick += new EventHandler(TimerTick);
                timer.Interval = TimeSpan.FromSeconds(1);
            }

            if(!timer.IsEnabled)
                timer.Start();
        }

        private void StopTimer()
        {
            if (timer != null)
            {
                timer.Stop();
                // Clearing the field lets the next StartTimer create a fresh timer instead of
                // restarting the stopped one.
                timer = null;
            }
        }

        public void Dispose()
        {
            this.StopTimer();
        }
    }
}
