using System;
using System.Collections;
using System.Globalization;
using System.Windows.Forms;
using Microsoft.PointOfService;
using System.Runtime.InteropServices;
using Briradex.DynamicRetail.Properties;

namespace Briradex.DynamicRetail
{
    /// <summary>
    /// POS Printer Class (PosPrinter)
    /// Implements the Briradex DynamicRetail interface for POS printer devices
    /// </summary>
    [Guid("ABE236DF-2D88-4000-B073-E8478BCE49FF"),
    ComVisible(true),
    ClassInterface(ClassInterfaceType.None)]
    public class PosPrinter : IPosPrinter
    {
        /// <summary>
        /// Device list of OPOS printers, filled once in the constructor; OpenDevice searches its
        /// own fresh list instead.
        /// </summary>
        DeviceCollection Devices;
        PosExplorer Explorer;

        Microsoft.PointOfService.PosPrinter Printer;
        Printjob printjob;

        /// <summary>
        /// Enumerates OPOS-compatible printers up front so the list is ready before any device is
        /// opened.
        /// </summary>
        public PosPrinter()
        {
            // create a new posExplorer instance
            Explorer = new PosExplorer();
            // get the list of available POSPrinter devices
            Devices = Explorer.GetDevices("PosPrinter", DeviceCompatibilities.Opos | DeviceCompatibilities.CompatibilityLevel1);
        }

        /// <summary>
        /// Opens the printer whose service object name equals deviceName exactly. The match is
        /// case-sensitive because it uses string equality. A new empty Printjob is created on every
        /// path that reaches the end.
        /// </summary>
        public bool OpenDevice(string deviceName)
        {
            bool printerFound = false;

            DeviceCollection printers = Explorer.GetDevices("PosPrinter");
            foreach (DeviceInfo printer in printers)
            {
                if (printer.ServiceObjectName == deviceName)
                {
                    // Every matching entry creates and opens an instance, so a later match
                    // replaces Printer.
                    Printer = (Microsoft.PointOfService.PosPrinter)Explorer.CreateInstance(printer);
                    try
                    {
                        Printer.Open();
                        // Events are frozen, so the service object queues events instead of
                        // raising them on this COM-exposed object.
                        Printer.FreezeEvents = true;
                        printerFound = true;
                    }
                    catch (PosException e)
                    {
                        // An open failure returns at once and leaves printjob as it was, which may
                        // be null on a first call.
                        General.ShowMessage(string.Format("{0}\n{1}", Resources.ErrorOpeningDevice, e.Message));
                        return false;
                    }
                }
            }
            if (!printerFound)
            {
                General.ShowMessage(string.Format(CultureInfo.InvariantCulture, Resources.DeviceDoesNotExist, deviceName));
            }
            // Any lines buffered before this call are discarded.
            printjob = new Printjob();
            return printerFound;
        }

        /// <summary>
        /// Every open printer is closed; only a claimed one has output to clear. PrintProcess
        /// releases the claim after each job, so after a normal print there is none.
        /// </summary>
        public bool CloseDevice()
        {
            try
            {
                if (Printer.State == ControlState.Closed)
                {
                    return true;
                }
                else
                {
                    if (Printer.Claimed)
                    {
                        Printer.ClearOutput();
                    }
                    Printer.Close();
                    return true;
                }
            }
            catch (Exception e)
            {
                General.ShowExceptionMessage(e);
                return false;
            }
        }

        /// <summary>
        /// Mark a Printjob for cutting
        /// </summary>
        public void Cut()
        {
            // The cut flag stays set until Print replaces the job, so it applies to the next Print
            // regardless of when Cut was called.
            printjob.Cut = true;
        }

        /// <summary>
        /// Add a Line to the Receipt Buffer
        /// </summary>
        /// <param name="line"></param>
        public void AddReceiptLine(string line)
        {
            printjob.AddReceiptLine(line);
        }

        /// <summary>
        /// Add a line top the Journal Buffer
        /// </summary>
        /// <param name="line">Line to be print</param>
        public void AddJournalLine(string line)
        {
            printjob.AddJournalLine(line);
        }

        /// <summary>
        /// Add a Line to the Slip Buffer
        /// </summary>
        /// <param name="line">Line to be print</param>
        public void AddSlipLine(string line)
        {
            printjob.AddSlipLine(line);
        }

        /// <summary>
        /// Add a formatted line to the receipt buffer
        /// </summary>
        /// <param name="line">Line to be print</param>
        /// <param name="bold">Bold</param>
        /// <param name="italic">Italic</param>
        /// <param name="underlined">Underlined</param>
        /// <param name="doubleSize">DoubleSize</param>
        /// <param name="alignment">Alignment(0=Left,1=Center,2=Right)</param>
        public void AddFormattedReceiptLine(string line, bool bold, bool italic, bool underlined, bool doubleSize, int alignment)
        {
            // Formatting codes are prefixed only to this line; see
            // Printjob.AddFormattedReceiptLine.
            printjob.AddFormattedReceiptLine(line, bold, italic, underlined, doubleSize, alignment);
        }

        /// <summary>
        /// Is receipt paper OK
        /// </summary>
        public bool ReceiptPaperOk
        {
            // Reports paper as present whenever the state cannot be read: device not ready, no
            // empty sensor, or a PosException. A false value therefore means the sensor actually
            // reported empty.
            get
            {
                bool claimed = (Printer != null) && Printer.Claimed;
                try
                {
                    if (DeviceReady)
                    {
                        if (Printer.CapRecEmptySensor)
                        {
                            return !Printer.RecEmpty;
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
                catch(PosException)
                { }
                finally
                {
                    ReleaseAfterQuery(claimed);
                }
                return true;
            }
        }

        /// <summary>
        /// Is printer cover open
        /// </summary>
        public bool CoverOpen
        {
            // Reports the cover as closed whenever the state cannot be read. A true value comes
            // only from a ready device that has a cover sensor.
            get
            {
                bool claimed = (Printer != null) && Printer.Claimed;
                try
                {
                    if (DeviceReady)
                    {
                        return Printer.CapCoverSensor ? Printer.CoverOpen : false;
                    }
                }
                catch (PosException)
                {
                    return false;
                }
                finally
                {
                    ReleaseAfterQuery(claimed);
                }
                return false;
            }
        }

        private bool DeviceReady
        {
            get
            {
                // Requires the printer to be open. PrintProcess releases the claim after each job,
                // so between prints it is claimed and enabled here to read its sensors.
                if ((Printer != null) && (Printer.State != ControlState.Closed) && !Printer.Claimed)
                {
                    Printer.Claim(50);
                    Printer.DeviceEnabled = true;
                }
                return (Printer != null) && (Printer.State != ControlState.Closed) && (Printer.Claimed);
            }
        }

        /// <summary>
        /// Gives back a claim that DeviceReady took only for a status query, as PrintProcess does
        /// after a job.
        /// </summary>
        private void ReleaseAfterQuery(bool claimed)
        {
            if (!claimed && (Printer != null) && Printer.Claimed)
            {
                Printer.DeviceEnabled = false;
                Printer.Release();
            }
        }

        /// <summary>
        /// Print the buffered lines
        /// </summary>
        /// <param name="logoId">Logo identification</param>
        /// <param name="codePage">Code page, if 0 the printer's current character set is kept</param>
        public bool Print(int logoId, int codePage)
        {
            try
            {
                // Negative values are made positive, so -3 and 3 select the same logo and code
                // page. A value of 0 means no logo, and leaves the code page as it was.
                printjob.PrintLogo = Math.Abs(logoId);
                printjob.CodePage = Math.Abs(codePage);
                // PrintProcess reports its own errors and then answers false; the lines it did not
                // print remain for the next Print.
                if (!PrintProcess(printjob))
                {
                    return false;
                }
                // The job is replaced only after PrintProcess succeeded. If it throws, the buffered
                // lines remain for the next Print.
                printjob = new Printjob();
            }
            catch (PosException e)
            {
                General.ShowExceptionMessage(e);
                return false;
            }
            catch (Exception e)
            {
                General.ShowExceptionMessage(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Printing Method
        /// </summary>
        /// <param name="whatToPrint"></param>
        private bool PrintProcess(object whatToPrint)
        {
            try
            {
                if (!Printer.Claimed)
                {
                    // Claims for up to 50 ms. The claim is released at the end of the job, so
                    // other applications can use the printer between jobs.
                    Printer.Claim(50);                               //lock the printer from other apps (later to unlock)
                }
                Printer.DeviceEnabled = true;
                Printjob myjob = (Printjob)whatToPrint;
                ArrayList printOutReceipt = myjob.ReceiptLines;
                ArrayList printOutJournal = myjob.JournalLines;
                ArrayList printOutSlip = myjob.SlipLines;
                // The code page is applied only if the device lists it as supported. Otherwise the
                // current character set is kept without error, as is the default 0.
                ArrayList legalCharSet = new ArrayList(Printer.CharacterSetList);
                if (legalCharSet.Contains(myjob.CodePage))
                {
                    Printer.CharacterSet = myjob.CodePage;
                }
                if (printOutReceipt.Count != 0)
                {
                    if (myjob.PrintLogo > 0)
                    {
                        // The logo is sent with PrintImmediate, outside the transaction that
                        // follows, so it prints before the buffered receipt lines.
                        Printer.PrintImmediate(PrinterStation.Receipt, string.Format(CultureInfo.InvariantCulture, "\x1bp\x00{0}0\n", myjob.PrintLogo));
                    }
                    Printer.TransactionPrint(PrinterStation.Receipt, PrinterTransactionControl.Transaction);               //use buffered output (better for cutting, print can take some time)
                    foreach (string s in printOutReceipt)
                    {
                        Printer.PrintNormal(PrinterStation.Receipt, s);
                    }
                    if (myjob.Cut)
                    {
                        // Feeds RecLinesToPaperCut blank lines so the last printed line clears the
                        // knife before the cut.
                        for (int i = 0; i < Printer.RecLinesToPaperCut; i++)
                        {
                            Printer.PrintNormal(PrinterStation.Receipt, "\n");
                        }
                        // A 90 percent cut. It is inside the transaction, so it is carried out
                        // after the lines it follows.
                        Printer.CutPaper(90);
                    }
                    // Ending the transaction sends the buffered receipt lines, feed and cut to the
                    // printer.
                    Printer.TransactionPrint(PrinterStation.Receipt, PrinterTransactionControl.Normal);
                    // Clears the job's own list, because ReceiptLines returns the Printjob's list
                    // itself, not a copy.
                    printOutReceipt.Clear();                                                //destroy receipt output
                }
                // Journal lines are silently dropped when the device has no journal station.
                if ((printOutJournal.Count > 0) && (Printer.CapJrnPresent))                 //only when device is present
                {
                    Printer.TransactionPrint(PrinterStation.Journal, PrinterTransactionControl.Transaction);               //use buffered output
                    foreach (string s in printOutJournal)
                    {
                        Printer.PrintNormal(PrinterStation.Journal, s);
                    }
                    printOutJournal.Clear();                                                //destroy journal output
                    Printer.TransactionPrint(PrinterStation.Journal, PrinterTransactionControl.Normal);
                }
                // Slip lines are silently dropped when the device has no slip station.
                if ((printOutSlip.Count > 0) && (Printer.CapSlpPresent))                    //only when device is present
                {
                    Printer.TransactionPrint(PrinterStation.Slip, PrinterTransactionControl.Transaction);                   //use buffered output
                    foreach (string s in printOutSlip)
                    {
                        Printer.PrintNormal(PrinterStation.Slip, s);
                    }
                    printOutSlip.Clear();                                                   //destroy slip output
                    Printer.TransactionPrint(PrinterStation.Slip, PrinterTransactionControl.Normal);
                }
                // Disabling and releasing happen only on success. On an exception the device stays
                // enabled and claimed, which is why the next call checks Claimed before claiming.
                Printer.ClearOutput();                                                      //clear remaining output
                Printer.DeviceEnabled = false;
                Printer.Release();
                return true;
            }
            catch(PosException e)
            {
                // Errors are shown to the user here and not rethrown to Print.
                General.ShowMessage(string.Format("{0}\n{1}", Resources.ErrorPrinting, e.Message));
            }
            catch (Exception e)
            {
                General.ShowMessage(string.Format("{0}\n{1}", Resources.ErrorPrinting, e.Message));
            }
            // A transaction the error interrupted is cancelled with the lines it buffered, so that
            // they do not print with the next job.
            if ((Printer != null) && Printer.Claimed)
            {
                Printer.ClearOutput();
            }
            return false;
        }
    }

    #region Printjob
    /// <summary>
    /// internal class for printing
    /// </summary>
    internal class Printjob                                                             //container class for a printout
    {
        /// <summary>
        /// Every stored line already ends in a newline, so the print loops send each entry as-is.
        /// </summary>
        readonly ArrayList printOutReceipt = new ArrayList(100);
        readonly ArrayList printOutJournal = new ArrayList(100);
        readonly ArrayList printOutSlip = new ArrayList(100);
        private int codePage;
        private bool cut;
        private int printLogo;

        public Printjob()
        { }

        public ArrayList ReceiptLines
        {
            get { return printOutReceipt; }
        }


        public ArrayList JournalLines
        {
            get { return printOutJournal; }
        }


        public ArrayList SlipLines
        {
            get { return printOutSlip; }
        }


        public void AddReceiptLine(string line)
        {
            printOutReceipt.Add(line + "\n");
        }


        public void AddJournalLine(string line)
        {
            printOutJournal.Add(line + "\n");
        }


        public void AddSlipLine(string line)
        {
            printOutSlip.Add(line + "\n");
        }

        /// <summary>
        /// Add a formatted line to the receipt buffer
        /// </summary>
        /// <param name="line">Line</param>
        /// <param name="bold">Bold</param>
        /// <param name="italic">Italic</param>
        /// <param name="underlined">Underlined</param>
        /// <param name="doubleSize">Double size</param>
        /// <param name="alignment">Alignment (0=Left,1=Center,2=Right)</param>
        public void AddFormattedReceiptLine(string line, bool bold, bool italic, bool underlined, bool doubleSize, int alignment)
        {
            // The UnifiedPOS escape sequences used here are bold, italic, underline, double size,
            // centre and right align. Each applies only to the text that follows on the same line.
            string formattedLine = "";
            if (bold)
            {
                formattedLine += "\x1B|bC";
            }
            if (italic)
            {
                formattedLine += "\x1B|iC";
            }
            if (underlined)
            {
                formattedLine += "\x1B|uC";
            }
            if (doubleSize)
            {
                formattedLine += "\x1B|4C";
            }

            // Any alignment other than 1 or 2, including negative values, adds no code, so the
            // line prints with the printer's default left alignment.
            switch (alignment)
            {
                case 1:
                    //align line center
                    formattedLine += "\x1B|cA";
                    break;
                case 2:
                    //align line right
                    formattedLine += "\x1B|rA";
                    break;
            }

            printOutReceipt.Add(formattedLine + line + "\n");
        }


        public bool Cut
        {
            get { return cut; }
            set { cut = value; }
        }

        /// <summary>
        /// Set the code page on the printer, if value = 0 then nothing is done.
        /// </summary>
        public int CodePage
        {
            get { return codePage; }
            set
            {
                // A 0 is ignored, so a job keeps its earlier code page. Because Print always uses
                // a fresh job, that earlier value is 0.
                if (value != 0)
                {
                    codePage = value;
                }
            }
        }

        /// <summary>
        /// Prints a logo, if lodId = 0 then nothing is done.
        /// </summary>
        public int PrintLogo
        {
            get { return printLogo; }
            set { printLogo = value; }
        }
    }
    #endregion
}
