/*
 * Runs RTF, HTML and XAML markup conversions on a dedicated thread set to the single-threaded
 * apartment, and blocks the caller until that thread finishes. Each public method picks a
 * Conversion value and passes it to Convert. Convert packs the input and that value into a
 * ConvertThreadData, starts ConvertInStaThread on the new thread, joins it, and returns the
 * OutputText the worker wrote. That data object is the only state passed between the two threads,
 * and Join makes sure the worker is done before its result is read.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;

namespace Briradex.Tools.MarkupConverter
{
    public class StaMarkupConverter
    {
        /// <summary>
        /// One converter instance, reused by every conversion thread this object starts.
        /// </summary>
        private MarkupConverterBase markupConverter = new MarkupConverterBase();

        private enum Conversion
        {
            HtmlToRtf,
            RtfToHtml,
            XamlToHtml,
            HtmlToXaml,
            XamlToRtf,
            RtfToXaml,
        }

        public string ConvertRtfToHtml(string rtfText)
        {
            return Convert(rtfText, Conversion.RtfToHtml);
        }

        public string ConvertHtmlToRtf(string htmlText)
        {
            return Convert(htmlText, Conversion.HtmlToRtf);
        }

        public string ConvertHtmlToXaml(string htmlText)
        {
            return Convert(htmlText, Conversion.HtmlToXaml);
        }

        public string ConvertXamlToHtml(string xamlText)
        {
            return Convert(xamlText, Conversion.XamlToHtml);
        }


        public string ConvertRtfToXaml(string rtfText)
        {
            return Convert(rtfText, Conversion.RtfToXaml);
        }

        public string ConvertXamlToRtf(string xamlText)
        {
            return Convert(xamlText, Conversion.XamlToRtf);
        }

        private string Convert(string source, Conversion format)
        {
            // A new thread is made for each call, so the conversion runs in an STA apartment
            // whatever apartment the calling thread uses.
            Thread t = new Thread(new ParameterizedThreadStart(this.ConvertInStaThread));
            ConvertThreadData data = new ConvertThreadData
            {
                InputText = source,
                Convert = format
            };
            // run a synchronous thread in STA mode
            t.SetApartmentState(ApartmentState.STA);
            // The apartment state has to be set before Start, because it cannot be changed once
            // the thread is running.
            t.Start(data);
            // Blocks until ConvertInStaThread returns, so OutputText has been assigned by the next
            // line.
            t.Join();

            return data.OutputText;
        }

        private void ConvertInStaThread(object source)
        {
            ConvertThreadData data = source as ConvertThreadData;

            switch (data.Convert)
            {
                case Conversion.RtfToHtml:
                    data.OutputText = this.markupConverter.ConvertRtfToHtml(data.InputText);
                    break;
                case Conversion.HtmlToRtf:
                    data.OutputText = this.markupConverter.ConvertHtmlToRtf(data.InputText);
                    break;
                case Conversion.HtmlToXaml:
                    data.OutputText = this.markupConverter.ConvertHtmlToXaml(data.InputText);
                    break;
                case Conversion.XamlToHtml:
                    data.OutputText = this.markupConverter.ConvertXamlToHtml(data.InputText);
                    break;
                case Conversion.XamlToRtf:
                    data.OutputText = this.markupConverter.ConvertXamlToRtf(data.InputText);
                    break;
                case Conversion.RtfToXaml:
                    data.OutputText = this.markupConverter.ConvertRtfToXaml(data.InputText);
                    break;
                default:
                    // All six Conversion values are handled above, so this is reached only by a
                    // value outside the enum, such as an integer cast to Conversion.
                    throw new NotSupportedException("Conversion not supported");
            }
        }

        /// <summary>
        /// class passed to STA thread to perform conversion
        /// </summary>
        private class ConvertThreadData
        {
            public string InputText { get; set; }
            public string OutputText { get; set; }
            public Conversion Convert { get; set; }
        }
    }
}
