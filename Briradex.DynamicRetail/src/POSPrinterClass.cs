/*
 * Receipt printer wrapper that collects text into a Printjob and prints it in one call. OpenDevice
 * opens, claims and enables the printer in synchronous mode and starts an empty job; the Add*Line
 * methods and Cut then fill that job, and Print sends it through PrintProcess station by station.
 * The static Printer field is shared by all instances, while each instance has its own job, which
 * exists only after OpenDevice got past base.OpenDevice. ReceiptPaperOK and CoverOpen read the
 * printer's sensors.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.PointOfService;



namespace Briradex.DynamicRetail
{
    [Guid("ABE236DF-2D88-4000-B073-E8478BCE49FF"), ClassInterface(ClassInterfaceType.None), ComVisible(true)]
    public class POSPrinter : POS, POSPrinterInterface
    {

        /// <summary>
        /// Static, so the last printer opened by any instance is used by all of them.
        /// </summary>
        private static Microsoft.PointOfService.PosPrinter Printer;

        /// <summary>
        /// Per-instance buffer of lines, logo, code page and cut flag that PrintProcess reads.
        /// </summary>
        private Printjob printjob;


        public POSPrinter()
        {

            Devices = Explorer.GetDevices("PosPrinter", DeviceCompatibilities.OposAndCompatibilityLevel1);
        }

        public override bool OpenDevice(string DeviceName)
        {
            bool ret = base.OpenDevice(DeviceName);
            if (ret == true)
            {
                Printer = (Microsoft.PointOfService.PosPrinter)CommonDevice;
                // A new job is made on every open, so lines queued on this instance before
                // reopening are dropped.
                printjob = new Printjob();
                try
                {
                    //Claim device
                    Printer.Claim(500);
                    //Enable it so we can use it
                    Printer.DeviceEnabled = true;
                    // Synchronous mode makes each print call return only after the output is done,
                    // so errors surface as exceptions inside PrintProcess.
                    Printer.AsyncMode = false;

                }
                catch (System.Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message + "\n\n" + ex.StackTrace);
                    ret = false;
                }
            }
            return ret;
        }
        public void Cut()
        {
            // Only flags the job; the cut happens at the end of the receipt in PrintProcess.
            printjob.Cut = true;
        }
        public void AddReceiptLine(string Line)
        {
            printjob.AddReceiptLine(Line);
        }

        public void AddJournalLine(string Line)
        {
            printjob.AddJournalLine(Line);
        }

        public void AddSlipLine(string Line)
        {
            printjob.AddSlipLine(Line);
        }

        public void AddFormattedReceiptLine(string Line, bool Bold, bool Italic, bool Underlined, bool DoubleSize, int Alignment)
        {
            printjob.AddFormattedReceiptLine(Line, Bold, Italic, Underlined, DoubleSize, Alignment);
        }

        /// <summary>
        /// Reports true, meaning paper present, when the printer has no empty sensor or reading it
        /// fails, so callers can rely only on a false.
        /// </summary>
        public bool ReceiptPaperOK
        {
            get
            {
                try
                {
                    if (Printer.CapRecEmptySensor == true)
                    {
                        return (Printer.RecEmpty == false);
                    }
                    else
                    {
                        return true;
                    }
                }
                catch
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Reports false when there is no cover sensor or when reading it fails.
        /// </summary>
        public bool CoverOpen
        {
            get
            {
                try
                {
                    if (Printer.CapCoverSensor == true)
                    {
                        return (Printer.CoverOpen);
                    }
                    else
                    {
                        return false;
                    }
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The job is replaced only after PrintProcess succeeded; after a device error it answers
        /// false and the lines not printed stay queued.
        /// </summary>
        public bool Print(int LogoID, int Codepage)
        {
            try
            {
                // Logo and code page are stored on the job just before printing, so each Print
                // call sets them anew.
                printjob.PrintLogo = LogoID;
                printjob.CodePage = Codepage;
                if (PrintProcess(printjob) == false)
                {
                    return false;
                }
                printjob = new Printjob();
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message + "\n" + ex.StackTrace);
                return false;
            }
            return true;
        }

        private bool PrintProcess(Object WhatToPrint)
        {
            try
            {
                Printjob job = (Printjob)WhatToPrint;
                // Assigns array of lines to Print
                ArrayList ReceiptLines = job.ReceiptLines;
                // Journal and slip lines are printed only if the printer reports that station;
                // otherwise they are left in the job untouched.
                ArrayList JournalLines = job.JournalLines;
                ArrayList SlipLines = job.SlipLines;

                // The code page is applied only if the printer lists it, otherwise the current
                // character set stays; for example, 1252 is ignored on a printer listing only 437
                // and 850.
                ArrayList CharsetArray = new ArrayList(Printer.CharacterSetList);
                // Page Charset
                if (CharsetArray.Contains(job.CodePage) == true)
                {
                    Printer.CharacterSet = job.CodePage;
                }
                // Print Receipt paper
                if (ReceiptLines.Count > 0)
                {
                    // Begin transction
                    Printer.TransactionPrint(PrinterStation.Receipt, PrinterTransactionControl.Transaction);
                    // LogoID 0 means no logo; any other value uses the UnifiedPOS escape ESC|nB to
                    // print stored bitmap n before the lines.
                    if (job.PrintLogo != 0)
                    {
                        Printer.PrintNormal(PrinterStation.Receipt, string.Format("\u001B|{0}B\n", job.PrintLogo));
                    }

                    // Print receipt lines
                    foreach (String ReceiptLine in ReceiptLines)
                    {
                        Printer.PrintNormal(PrinterStation.Receipt, ReceiptLine);
                    }
                    // End transction
                    if (job.Cut == true)
                    {
                        // Feeds RecLinesToPaperCut blank lines so the last printed line passes the
                        // knife, then asks for a 90 percent cut.
                        for (int i = 0; i < Printer.RecLinesToPaperCut; i++)
                        {
                            Printer.PrintNormal(PrinterStation.Receipt, "\n");
                        }
                        Printer.CutPaper(90);
                    }
                    ReceiptLines.Clear();
                    // Ending the transaction sends everything buffered since the Transaction call
                    // to the receipt station as one unit.
                    Printer.TransactionPrint(PrinterStation.Receipt, PrinterTransactionControl.Normal);
                }
                // Print Journal paper
                if ((JournalLines.Count > 0) && (Printer.CapJrnPresent == true))
                {
                    // Begin transction
                    Printer.TransactionPrint(PrinterStation.Journal, PrinterTransactionControl.Transaction);
                    // Print journal lines
                    foreach (String Line in JournalLines)
                    {
                        Printer.PrintNormal(PrinterStation.Journal, Line);
                    }
                    JournalLines.Clear();
                    // End transction
                    Printer.TransactionPrint(PrinterStation.Journal, PrinterTransactionControl.Normal);
                }
                // Print Slip paper
                if ((SlipLines.Count > 0) && (Printer.CapSlpPresent == true))
                {
                    // Begin transction
                    Printer.TransactionPrint(PrinterStation.Slip, PrinterTransactionControl.Transaction);
                    // Print slip lines
                    foreach (String SlipLine in SlipLines)
                    {
                        Printer.PrintNormal(PrinterStation.Slip, SlipLine);
                    }
                    SlipLines.Clear();
                    // End transction
                    Printer.TransactionPrint(PrinterStation.Slip, PrinterTransactionControl.Normal);
                }
                // Reached only if all three stations finished without an exception.
                return true;
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message + "\n" + ex.StackTrace);
            }
            // Cancels a transaction the error interrupted, with the lines it buffered
            if ((Printer != null) && (Printer.Claimed == true))
            {
                // Checked first because ClearOutput on a missing or unclaimed printer would itself
                // throw, outside any catch.
                Printer.ClearOutput();
            }
            return false;
        }

    }

}
