/*
 * Turns one barcode field from a label command stream into an image and draws it. Processing reads
 * a symbology token from the shared ScanContext cursor and maps it to a BarcodeType. It then reads
 * the comma-separated parameters and the field data, and configures a reused BarcodeWriter from
 * those values and from the static tuning values in SignalTuner before drawing at the
 * LocationTracker position. Two tokens hand off to ProcessMatrixCode, which builds a square module
 * grid itself, or to ProcessExternalMatrixCode, which calls an encoder found by reflection in a
 * loaded assembly. Every path advances the shared scanner, draws only when a Graphics is given,
 * and widens the shared frame size to cover what it placed.
 */
namespace LabelPrinting {
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using System.Data;
    using System.Drawing;
    using System.Management;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.ComponentModel;


    /// <summary>
    /// The attribute names the license provider that LicenseManager.Validate consults when the
    /// instance constructor validates this type.
    /// </summary>
    [LicenseProvider(typeof(AsnLicensing.AsnLicenseProvider))]
    internal class BarcodeLabelControl : BaseLibrary.ProcessorBase {
        /// <summary>
        /// Created by the first linear barcode field and kept for later fields, so its settings
        /// persist from one field to the next. Processing assigns ratio, alignment, height,
        /// rotation, widths, spacing, gap and label options again before every encode.
        /// </summary>
        private BarcodeWriter barcodeWriter;
        /// <summary>
        /// Holds an instance of a type looked up by name in a loaded assembly. It is created on the
        /// first external matrix field that finds the assembly, then reused. It is typed as object
        /// because it is reached only through reflection.
        /// </summary>
        private object matrixEncoder;

        /// <summary>
        /// These static accessors hold no state of their own. They read and write through
        /// SignalTuner's static members, which Processing also reads when it sizes bars.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static float GetBarWidth() {
            return SignalTuning.SignalTuner.GetModuleWidth();
        }
        /// <summary>
        /// Processing reads the value written here through GetBarWidth. Its truncated value also
        /// indexes the module-spacing and label-gap tables, so it has to stay inside both tables'
        /// ranges.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetBarWidth(float value) {
            SignalTuning.SignalTuner.SetModuleWidth(value);
        }
        /// <summary>
        /// Processing applies the ratio to the writer only for the symbology tokens listed in its
        /// ratio check; every other type is encoded with ratio 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static float GetBarRatio() {
            return SignalTuning.SignalTuner.GetRatio();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetBarRatio(float value) {
            SignalTuning.SignalTuner.SetRatio(value);
        }
        /// <summary>
        /// Fallback height used when a field supplies no numeric height, in both the linear path
        /// and the external matrix path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetDefaultHeight() {
            return SignalTuning.SignalTuner.GetBarHeight();
        }
        /// <summary>
        /// Sets the fallback height read by GetDefaultHeight and by both field parsers on their
        /// next call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDefaultHeight(int value) {
            SignalTuning.SignalTuner.SetBarHeight(value);
        }

        /// <summary>
        /// Handles one barcode field whose symbology token is next in the scanner. When
        /// graphicsObject is null nothing is drawn, but input is still consumed and the location,
        /// origin and frame size are updated as if the image had been placed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Processing(object graphicsObject) {
            Graphics graphics = null;
            if (graphicsObject != null) {
                // A non-null argument that is not a Graphics makes this cast throw
                // InvalidCastException before any input is read.
                graphics = (Graphics)graphicsObject;
            }
            try {
                // The first token names the symbology. It is upper-cased so the comparisons with
                // table entries below match whatever case the input used.
                string code = TextScanning.ScanContext.ReadUntil("").ToUpper();
                // One token value is not a barcode at all: it runs a SignalTuner with a null
                // command, and nothing more of the field is read or drawn here.
                if (code == Resources2.StringTable.Get(9192)) {
                    SignalTuning.SignalTuner tuner = new SignalTuning.SignalTuner();
                    tuner.Processing(null);
                }
                else {
                    // Created lazily on the first linear field and reused by later calls on this
                    // instance.
                    if (this.barcodeWriter == null) {
                        this.barcodeWriter = new BarcodeWriter();
                    }
                    // A token that matches none of the entries below keeps this default and is
                    // handled as a plain Code 128 field.
                    BarcodeType barcodeType = BarcodeType.CODE128;
                    if (code == Resources2.StringTable.Get(5210)) {
                        barcodeType = BarcodeType.CODE11;
                    }
                    else if (code == Resources2.StringTable.Get(7044)) {
                        barcodeType = BarcodeType.Interleaved2of5;
                    }
                    else if (code == Resources2.StringTable.Get(7090)) {
                        barcodeType = BarcodeType.CODE39;
                    }
                    else if (code == Resources2.StringTable.Get(7136)) {
                        // Each unsupported symbology first consumes the field data up to the data
                        // terminator, removing the same two entries as the normal path, so the
                        // scanner is past the field when the exception is raised. The caller
                        // receives NotSupportExcetion with a message specific to the type.
                        TextScanning.ScanContext.ReadUntil(TextScanning.ScanContext.Separator + Resources2.StringTable.Get(26158)).Replace(Resources2.StringTable.Get(15084), "").Replace(Resources2.StringTable.Get(15078), "");
                        throw new WELVOBEX.ZPL.Exceptions.NotSupportExcetion(Resources2.StringTable.Get(33720));
                    }
                    else if (code == Resources2.StringTable.Get(7182)) {
                        TextScanning.ScanContext.ReadUntil(TextScanning.ScanContext.Separator + Resources2.StringTable.Get(26158)).Replace(Resources2.StringTable.Get(15084), "").Replace(Resources2.StringTable.Get(15078), "");
                        throw new WELVOBEX.ZPL.Exceptions.NotSupportExcetion(Resources2.StringTable.Get(33738));
                    }
                    else if (code == Resources2.StringTable.Get(7274)) {
                        TextScanning.ScanContext.ReadUntil(TextScanning.ScanContext.Separator + Resources2.StringTable.Get(26158)).Replace(Resources2.StringTable.Get(15084), "").Replace(Resources2.StringTable.Get(15078), "");
                        throw new WELVOBEX.ZPL.Exceptions.NotSupportExcetion(Resources2.StringTable.Get(33782));
                    }
                    else if (code == Resources2.StringTable.Get(7320)) {
                        barcodeType = BarcodeType.EAN8;
                    }
                    else if (code == Resources2.StringTable.Get(7366)) {
                        barcodeType = BarcodeType.UPCE;
                    }
                    else if (code == Resources2.StringTable.Get(6928)) {
                        barcodeType = BarcodeType.CODE93;
                    }
                    else if (code == Resources2.StringTable.Get(6934)) {
                        barcodeType = BarcodeType.BOOKLAND;
                    }
                    else if (code == Resources2.StringTable.Get(6940)) {
                        // In a locked context this token gives automatic CODE128. Otherwise it
                        // starts as CODE128B, and the data step further down may still change the
                        // variant.
                        if (TextScanning.ScanContext.GetLocked()) {
                            barcodeType = BarcodeType.CODE128;
                        }
                        else {
                            barcodeType = BarcodeType.CODE128B;
                        }
                    }
                    else if (code == Resources2.StringTable.Get(8382)) {
                        TextScanning.ScanContext.ReadUntil(TextScanning.ScanContext.Separator + Resources2.StringTable.Get(26158)).Replace(Resources2.StringTable.Get(15084), "").Replace(Resources2.StringTable.Get(15078), "");
                        throw new WELVOBEX.ZPL.Exceptions.NotSupportExcetion(Resources2.StringTable.Get(33798));
                    }
                    else if (code == Resources2.StringTable.Get(8422)) {
                        barcodeType = BarcodeType.EAN13;
                    }
                    else if (code == Resources2.StringTable.Get(8462)) {
                        TextScanning.ScanContext.ReadUntil(TextScanning.ScanContext.Separator + Resources2.StringTable.Get(26158)).Replace(Resources2.StringTable.Get(15084), "").Replace(Resources2.StringTable.Get(15078), "");
                        throw new WELVOBEX.ZPL.Exceptions.NotSupportExcetion(Resources2.StringTable.Get(33826));
                    }
                    else if (code == Resources2.StringTable.Get(8576)) {
                        barcodeType = BarcodeType.Industrial2of5;
                    }
                    else if (code == Resources2.StringTable.Get(8616)) {
                        barcodeType = BarcodeType.Standard2of5;
                    }
                    else if (code == Resources2.StringTable.Get(8656)) {
                        TextScanning.ScanContext.ReadUntil(TextScanning.ScanContext.Separator + Resources2.StringTable.Get(26158)).Replace(Resources2.StringTable.Get(15084), "").Replace(Resources2.StringTable.Get(15078), "");
                        throw new WELVOBEX.ZPL.Exceptions.NotSupportExcetion(Resources2.StringTable.Get(33854));
                    }
                    else if (code == Resources2.StringTable.Get(92)) {
                        barcodeType = BarcodeType.LOGMARS;
                    }
                    else if (code == Resources2.StringTable.Get(98)) {
                        barcodeType = BarcodeType.MSI_2Mod10;
                    }
                    else if (code == Resources2.StringTable.Get(6966)) {
                        TextScanning.ScanContext.ReadUntil(TextScanning.ScanContext.Separator + Resources2.StringTable.Get(26158)).Replace(Resources2.StringTable.Get(15084), "").Replace(Resources2.StringTable.Get(15078), "");
                        throw new WELVOBEX.ZPL.Exceptions.NotSupportExcetion(Resources2.StringTable.Get(33916));
                    }
                    else if (code == Resources2.StringTable.Get(8844)) {
                        barcodeType = BarcodeType.Modified_Plessey;
                    }
                    else if (code == Resources2.StringTable.Get(104)) {
                        // The matrix parser reads and draws the rest of this field itself.
                        // Returning here skips everything below, including the ratio, rotation and
                        // separator handling.
                        ProcessMatrixCode(graphicsObject);
                        return;
                    }
                    else if (code == Resources2.StringTable.Get(8918)) {
                        TextScanning.ScanContext.ReadUntil(TextScanning.ScanContext.Separator + Resources2.StringTable.Get(26158)).Replace(Resources2.StringTable.Get(15084), "").Replace(Resources2.StringTable.Get(15078), "");
                        throw new WELVOBEX.ZPL.Exceptions.NotSupportExcetion(Resources2.StringTable.Get(33970));
                    }
                    else if (code == Resources2.StringTable.Get(8958)) {
                        barcodeType = BarcodeType.UPCE;
                    }
                    else if (code == Resources2.StringTable.Get(8998)) {
                        TextScanning.ScanContext.ReadUntil(TextScanning.ScanContext.Separator + Resources2.StringTable.Get(26158)).Replace(Resources2.StringTable.Get(15084), "").Replace(Resources2.StringTable.Get(15078), "");
                        throw new WELVOBEX.ZPL.Exceptions.NotSupportExcetion(Resources2.StringTable.Get(34050));
                    }
                    else if (code == Resources2.StringTable.Get(9038)) {
                        barcodeType = BarcodeType.UPCA;
                    }
                    else if (code == Resources2.StringTable.Get(9152)) {
                        // The external encoder path also consumes its own parameters and data, so
                        // this method stops here.
                        ProcessExternalMatrixCode(graphicsObject);
                        return;
                    }
                    else if (code == Resources2.StringTable.Get(9232)) {
                        barcodeType = BarcodeType.PostNet;
                    }
                    // The parameter block is everything up to the separator followed by the
                    // field-data entry. The rest of this method reads it only from this string.
                    string parameterText = TextScanning.ScanContext.ReadUntil(TextScanning.ScanContext.Separator + Resources2.StringTable.Get(26126));
                    // The parameter block can carry an embedded tuning command. It is applied
                    // before height and ratio are read, so that GetBarHeight() and GetRatio() below
                    // already reflect it.
                    int tuningIndex = parameterText.IndexOf(TextScanning.ScanContext.Separator + Resources2.StringTable.Get(34082));
                    if (tuningIndex >= 0) {
                        // The command starts after the separator and two more characters. With a
                        // one-character separator found at index 10, the command is the text from
                        // index 13 to the end.
                        tuningIndex += TextScanning.ScanContext.Separator.Length + 2;
                        string command = parameterText.Substring(tuningIndex);
                        SignalTuning.SignalTuner tuner = new SignalTuning.SignalTuner();
                        tuner.Processing(command);
                    }
                    // Only these tokens use the tuned ratio. All other types are set to 1, so a
                    // ratio left on the shared writer by an earlier field is not applied to a type
                    // that does not use it.
                    if (code == Resources2.StringTable.Get(5210) || code == Resources2.StringTable.Get(7044) || code == Resources2.StringTable.Get(7090) || code == Resources2.StringTable.Get(8576) || code == Resources2.StringTable.Get(8616) || code == Resources2.StringTable.Get(8656) || code == Resources2.StringTable.Get(92) || code == Resources2.StringTable.Get(98) || code == Resources2.StringTable.Get(8844)) {
                        this.barcodeWriter.SetRatio(SignalTuning.SignalTuner.GetRatio());
                    }
                    else {
                        this.barcodeWriter.SetRatio(1f);
                    }
                    // Looks ahead without consuming. It takes the raw command text from the
                    // current position up to the next field-data entry and checks it for a
                    // separator-change command.
                    int fieldIndex = TextScanning.ScanContext.ZplCode.Substring(TextScanning.ScanContext.GetPosition()).IndexOf(Resources2.StringTable.Get(26126));
                    if (fieldIndex >= 0) {
                        string zplDataCommandString = TextScanning.ScanContext.ZplCode.Substring(TextScanning.ScanContext.GetPosition(), fieldIndex);
                        fieldIndex = zplDataCommandString.IndexOf(TextScanning.ScanContext.Separator + Resources2.StringTable.Get(26078));
                        if (fieldIndex >= 0) {
                            // The new separator is the single character two positions past the old
                            // separator. It replaces ScanContext.Separator before the data is read
                            // further down, so the data terminator is then searched with the new
                            // character, and later fields see it too.
                            fieldIndex += TextScanning.ScanContext.Separator.Length + 2;
                            TextScanning.ScanContext.Separator = zplDataCommandString.Substring(fieldIndex, 1);
                        }
                    }
                    // The parameters are split on commas without trimming. Empty positions stay as
                    // empty strings, which the Trim().Length checks below treat as absent, so
                    // ",,150" gives three entries and only the third is set.
                    string[] parameters = parameterText.Split(new char[] { ',' });
                    // The default rotation comes from RotationSource. parameters[0] overrides it
                    // only when it equals one of four table entries; any other value keeps the
                    // default.
                    int angle = Rotation.RotationSource.GetRotation();
                    if (parameters.Length > 0 && parameters[0].Trim().Length > 0) {
                        string rotation = parameters[0];
                        if (rotation == Resources2.StringTable.Get(8764)) {
                            angle = 0;
                        }
                        else if (rotation == Resources2.StringTable.Get(8918)) {
                            angle = 90;
                        }
                        else if (rotation == Resources2.StringTable.Get(8576)) {
                            angle = 180;
                        }
                        else if (rotation == Resources2.StringTable.Get(6934)) {
                            angle = 270;
                        }
                    }
                    // The height defaults to the tuned bar height. Each symbology reads its own
                    // parameter index for the height, because the parameter layouts differ.
                    // Numeric heights are capped at 3200 dots before being scaled by the spacing.
                    int height = SignalTuning.SignalTuner.GetBarHeight();
                    // A type that none of the branches below lists keeps these defaults: no text
                    // line, the tuned height, and the text below the bars.
                    bool includeLabel = false;
                    LabelPosition labelPosition = LabelPosition.BOTTOMCENTER;
                    // Each branch first turns the label on, so a missing label parameter still
                    // prints the text line. CODE11 reads the height at index 2 and the label flag
                    // at index 3, so ",,5000" gives min(3200, 5000) = 3200.
                    if (barcodeType == BarcodeType.CODE11) {
                        includeLabel = true;
                        if (parameters.Length > 2 && parameters[2].Trim().Length > 0 && WELVOBEX.ZPL.ExternalMethods.IsNumber(parameters[2].Trim())) {
                            height = Math.Min(3200, Convert.ToInt32(parameters[2], TextScanning.ScanContext.GetCulture()));
                        }
                        if (parameters.Length > 3 && parameters[3].Trim().Length > 0) {
                            // The label stays on only when the parameter equals the same table
                            // entry that selected tuning at the top of Processing. Any other
                            // non-empty value turns it off.
                            includeLabel = (parameters[3] == Resources2.StringTable.Get(9192));
                        }
                    }
                    else if (barcodeType == BarcodeType.Interleaved2of5) {
                        includeLabel = true;
                        if (parameters.Length > 1 && parameters[1].Trim().Length > 0 && WELVOBEX.ZPL.ExternalMethods.IsNumber(parameters[1].Trim())) {
                            height = Math.Min(3200, Convert.ToInt32(parameters[1], TextScanning.ScanContext.GetCulture()));
                        }
                        if (parameters.Length > 2 && parameters[2].Trim().Length > 0) {
                            includeLabel = (parameters[2] == Resources2.StringTable.Get(9192));
                        }
                    }
                    else if (barcodeType == BarcodeType.CODE39) {
                        includeLabel = true;
                        if (parameters.Length > 2 && parameters[2].Trim().Length > 0 && WELVOBEX.ZPL.ExternalMethods.IsNumber(parameters[2].Trim())) {
                            height = Math.Min(3200, Convert.ToInt32(parameters[2], TextScanning.ScanContext.GetCulture()));
                        }
                        if (parameters.Length > 3 && parameters[3].Trim().Length > 0) {
                            includeLabel = (parameters[3] == Resources2.StringTable.Get(9192));
                        }
                    }
                    else if (barcodeType == BarcodeType.EAN8) {
                        includeLabel = true;
                        if (parameters.Length > 1 && parameters[1].Trim().Length > 0 && WELVOBEX.ZPL.ExternalMethods.IsNumber(parameters[1].Trim())) {
                            height = Math.Min(3200, Convert.ToInt32(parameters[1], TextScanning.ScanContext.GetCulture()));
                        }
                        if (parameters.Length > 2 && parameters[2].Trim().Length > 0) {
                            includeLabel = (parameters[2] == Resources2.StringTable.Get(9192));
                        }
                    }
                    else if (barcodeType == BarcodeType.UPCE) {
                        includeLabel = true;
                        if (parameters.Length > 1 && parameters[1].Trim().Length > 0 && WELVOBEX.ZPL.ExternalMethods.IsNumber(parameters[1].Trim())) {
                            height = Math.Min(3200, Convert.ToInt32(parameters[1], TextScanning.ScanContext.GetCulture()));
                        }
                        if (parameters.Length > 2 && parameters[2].Trim().Length > 0) {
                            includeLabel = (parameters[2] == Resources2.StringTable.Get(9192));
                        }
                    }
                    else if (barcodeType == BarcodeType.CODE93) {
                        includeLabel = true;
                        if (parameters.Length > 1 && parameters[1].Trim().Length > 0 && WELVOBEX.ZPL.ExternalMethods.IsNumber(parameters[1].Trim())) {
                            height = Math.Min(3200, Convert.ToInt32(parameters[1], TextScanning.ScanContext.GetCulture()));
                        }
                        if (parameters.Length > 2 && parameters[2].Trim().Length > 0) {
                            includeLabel = (parameters[2] == Resources2.StringTable.Get(9192));
                        }
                    }
                    else if (barcodeType == BarcodeType.BOOKLAND) {
                        includeLabel = true;
                        if (parameters.Length > 1 && parameters[1].Trim().Length > 0 && WELVOBEX.ZPL.ExternalMethods.IsNumber(parameters[1].Trim())) {
                            height = Math.Min(3200, Convert.ToInt32(parameters[1], TextScanning.ScanContext.GetCulture()));
                        }
                    }
                    else if (barcodeType.ToString().IndexOf(Resources2.StringTable.Get(28030)) >= 0) {
                        includeLabel = true;
                        if (parameters.Length > 1 && parameters[1].Trim().Length > 0 && WELVOBEX.ZPL.ExternalMethods.IsNumber(parameters[1].Trim())) {
                            height = Math.Min(3200, Convert.ToInt32(parameters[1], TextScanning.ScanContext.GetCulture()));
                        }
                        if (parameters.Length > 2 && parameters[2].Trim().Length > 0) {
                            includeLabel = (parameters[2].ToLower() != Resources2.StringTable.Get(10038));
                            if (parameters.Length > 3 && parameters[3].Trim().Length > 0 && parameters[3].ToLower() == Resources2.StringTable.Get(10478)) {
                                labelPosition = LabelPosition.TOPCENTER;
                            }
                        }
                    }
                    else if (barcodeType == BarcodeType.EAN13) {
                        includeLabel = true;
                        if (parameters.Length > 1 && parameters[1].Trim().Length > 0 && WELVOBEX.ZPL.ExternalMethods.IsNumber(parameters[1].Trim())) {
                            height = Math.Min(3200, Convert.ToInt32(parameters[1], TextScanning.ScanContext.GetCulture()));
                        }
                        if (parameters.Length > 2 && parameters[2].Trim().Length > 0) {
                            includeLabel = (parameters[2] == Resources2.StringTable.Get(9192));
                        }
                    }
                    else if (barcodeType == BarcodeType.Industrial2of5) {
                        includeLabel = true;
                        if (parameters.Length > 1 && parameters[1].Trim().Length > 0 && WELVOBEX.ZPL.ExternalMethods.IsNumber(parameters[1].Trim())) {
                            height = Math.Min(3200, Convert.ToInt32(parameters[1], TextScanning.ScanContext.GetCulture()));
                        }
                        if (parameters.Length > 2 && parameters[2].Trim().Length > 0) {
                            includeLabel = (parameters[2] == Resources2.StringTable.Get(9192));
                        }
                    }
                    else if (barcodeType == BarcodeType.Standard2of5) {
                        includeLabel = true;
                        if (parameters.Length > 1 && parameters[1].Trim().Length > 0 && WELVOBEX.ZPL.ExternalMethods.IsNumber(parameters[1].Trim())) {
                            height = Math.Min(3200, Convert.ToInt32(parameters[1], TextScanning.ScanContext.GetCulture()));
                        }
                        if (parameters.Length > 2 && parameters[2].Trim().Length > 0) {
                            includeLabel = (parameters[2] == Resources2.StringTable.Get(9192));
                        }
                    }
                    else if (barcodeType == BarcodeType.LOGMARS) {
                        includeLabel = true;
                        if (parameters.Length > 1 && parameters[1].Trim().Length > 0 && WELVOBEX.ZPL.ExternalMethods.IsNumber(parameters[1].Trim())) {
                            height = Math.Min(3200, Convert.ToInt32(parameters[1], TextScanning.ScanContext.GetCulture()));
                        }
                    }
                    else if (barcodeType == BarcodeType.MSI_2Mod10) {
                        includeLabel = true;
                        if (parameters.Length > 2 && parameters[2].Trim().Length > 0 && WELVOBEX.ZPL.ExternalMethods.IsNumber(parameters[2].Trim())) {
                            height = Math.Min(3200, Convert.ToInt32(parameters[2], TextScanning.ScanContext.GetCulture()));
                        }
                        if (parameters.Length > 3 && parameters[3].Trim().Length > 0) {
                            includeLabel = (parameters[3] == Resources2.StringTable.Get(9192));
                        }
                    }
                    else if (barcodeType == BarcodeType.Modified_Plessey) {
                        includeLabel = true;
                        if (parameters.Length > 2 && parameters[2].Trim().Length > 0 && WELVOBEX.ZPL.ExternalMethods.IsNumber(parameters[2].Trim())) {
                            height = Math.Min(3200, Convert.ToInt32(parameters[2], TextScanning.ScanContext.GetCulture()));
                        }
                        if (parameters.Length > 3 && parameters[3].Trim().Length > 0) {
                            includeLabel = (parameters[3] == Resources2.StringTable.Get(9192));
                        }
                    }
                    else if (barcodeType == BarcodeType.UPCE) {
                        includeLabel = true;
                        if (parameters.Length > 1 && parameters[1].Trim().Length > 0 && WELVOBEX.ZPL.ExternalMethods.IsNumber(parameters[1].Trim())) {
                            height = Math.Min(3200, Convert.ToInt32(parameters[1], TextScanning.ScanContext.GetCulture()));
                        }
                        if (parameters.Length > 2 && parameters[2].Trim().Length > 0) {
                            includeLabel = (parameters[2] == Resources2.StringTable.Get(9192));
                        }
                    }
                    else if (barcodeType == BarcodeType.UPCA) {
                        includeLabel = true;
                        if (parameters.Length > 1 && parameters[1].Trim().Length > 0 && WELVOBEX.ZPL.ExternalMethods.IsNumber(parameters[1].Trim())) {
                            height = Math.Min(3200, Convert.ToInt32(parameters[1], TextScanning.ScanContext.GetCulture()));
                        }
                        if (parameters.Length > 2 && parameters[2].Trim().Length > 0) {
                            includeLabel = (parameters[2] == Resources2.StringTable.Get(9192));
                        }
                    }
                    else if (barcodeType == BarcodeType.PostNet) {
                        includeLabel = true;
                        if (parameters.Length > 1 && parameters[1].Trim().Length > 0 && WELVOBEX.ZPL.ExternalMethods.IsNumber(parameters[1].Trim())) {
                            height = Math.Min(3200, Convert.ToInt32(parameters[1], TextScanning.ScanContext.GetCulture()));
                        }
                        if (parameters.Length > 2 && parameters[2].Trim().Length > 0) {
                            includeLabel = (parameters[2] == Resources2.StringTable.Get(9192));
                        }
                    }
                    // Three tokens between the parameter block and the data are consumed and
                    // discarded.
                    TextScanning.ScanContext.ReadUntil("");
                    TextScanning.ScanContext.ReadUntil("");
                    TextScanning.ScanContext.ReadUntil("");
                    // The data runs up to the separator plus the terminator entry. The two entries
                    // are removed wherever they occur in the data, not only at its ends.
                    string data = TextScanning.ScanContext.ReadUntil(TextScanning.ScanContext.Separator + Resources2.StringTable.Get(26158)).Replace(Resources2.StringTable.Get(15084), "").Replace(Resources2.StringTable.Get(15078), "");
                    // Only in an unlocked context, and only for a type whose name contains entry
                    // 34090, does the content of the data pick the Code 128 variant.
                    if (!TextScanning.ScanContext.GetLocked() && barcodeType.ToString().IndexOf(Resources2.StringTable.Get(34090)) >= 0) {
                        // The test asks whether removing every occurrence of entry 8160 shortens
                        // the data by at least two characters. For 12 characters that drop to 10,
                        // 10 <= 10 holds, so automatic CODE128 is used and all six control entries
                        // are removed.
                        if (data.Replace(Resources2.StringTable.Get(8160), "").Length <= data.Length - 2) {
                            barcodeType = BarcodeType.CODE128;
                            data = data.Replace(Resources2.StringTable.Get(34100), "").Replace(Resources2.StringTable.Get(34108), "").Replace(Resources2.StringTable.Get(34116), "").Replace(Resources2.StringTable.Get(34124), "").Replace(Resources2.StringTable.Get(34132), "").Replace(Resources2.StringTable.Get(34140), "");
                        }
                        else {
                            // Otherwise a leading two-character start entry selects subset A, B or
                            // C and is removed from the data. Data shorter than two characters, or
                            // without a matching start, falls back to CODE128B and is left
                            // unchanged.
                            string startCode = data.Length >= 2 ? data.Substring(0, 2) : string.Empty;
                            if (startCode == Resources2.StringTable.Get(34124)) {
                                barcodeType = BarcodeType.CODE128A;
                                data = data.Substring(2);
                            }
                            else if (startCode == Resources2.StringTable.Get(34132)) {
                                barcodeType = BarcodeType.CODE128B;
                                data = data.Substring(2);
                            }
                            else if (startCode == Resources2.StringTable.Get(34140)) {
                                barcodeType = BarcodeType.CODE128C;
                                data = data.Substring(2);
                            }
                            else {
                                barcodeType = BarcodeType.CODE128B;
                            }
                        }
                    }
                    else if (barcodeType.ToString().IndexOf(Resources2.StringTable.Get(34090)) >= 0) {
                        data = data.Replace(Resources2.StringTable.Get(34100), "").Replace(Resources2.StringTable.Get(34108), "").Replace(Resources2.StringTable.Get(34116), "").Replace(Resources2.StringTable.Get(34124), "").Replace(Resources2.StringTable.Get(34132), "").Replace(Resources2.StringTable.Get(34140), "");
                    }
                    else if (barcodeType == BarcodeType.UPCA && data.Length != 11) {
                        if (data.Length < 11) {
                            data = data.PadLeft(11, '0');
                        }
                        else if (data.Length > 12) {
                            data = data.Substring(data.Length - 12);
                        }
                    }
                    // From here on the shared writer is configured for this field. None of its
                    // settings are inherited from the previous field.
                    this.barcodeWriter.Alignment = AlignmentMode.Center;
                    // The height in dots is scaled by the context spacing, so a height of 100 at
                    // spacing 2 is set as 200.
                    this.barcodeWriter.SetBarHeight(height * TextScanning.ScanContext.GetSpacing());
                    // Any angle other than 0, 90 or 180 maps to Rotate270FlipNone.
                    if (angle == 0) {
                        this.barcodeWriter.RotateFlipType = RotateFlipType.RotateNoneFlipNone;
                    }
                    else {
                        if (angle == 90) {
                            this.barcodeWriter.RotateFlipType = RotateFlipType.Rotate90FlipNone;
                        }
                        else if (angle == 180) {
                            this.barcodeWriter.RotateFlipType = RotateFlipType.Rotate180FlipNone;
                        }
                        else {
                            this.barcodeWriter.RotateFlipType = RotateFlipType.Rotate270FlipNone;
                        }
                    }
                    // The width is set in two steps: first the tuned width, then the writer's own
                    // value times the spacing. A width of 3 at spacing 2 ends as 6.
                    this.barcodeWriter.SetBarWidth(GetBarWidth());
                    this.barcodeWriter.SetBarWidth(this.barcodeWriter.GetBarWidth() * TextScanning.ScanContext.GetSpacing());
                    // The spacing table index is the truncated tuned width divided by the
                    // truncated spacing, using integer division, so width 3 at spacing 2 selects
                    // index 1.
                    this.barcodeWriter.SetModuleSpacing(SignalTuning.SignalTuner.GetModuleSpacings()[(int)GetBarWidth() / (int)TextScanning.ScanContext.GetSpacing()]);
                    // The label gap is the base gap plus the table entry at the truncated,
                    // unscaled tuned width.
                    this.barcodeWriter.SetLabelGap(SignalTuning.SignalTuner.GetBaseLabelGap() + SignalTuning.SignalTuner.GetLabelGaps()[(int)GetBarWidth()]);
                    this.barcodeWriter.IncludeLabel = includeLabel;
                    this.barcodeWriter.LabelPosition = labelPosition;
                    // Empty data skips encoding, drawing and all location updates, but the writer
                    // settings above and the consumed input remain.
                    if (data.Length > 0) {
                        using (WELVOBEX.ZPL.ResultConverted resultConverted = new WELVOBEX.ZPL.ResultConverted()) {
                            // The encoded bitmap is held by resultConverted, which the using block
                            // disposes after drawing and measuring.
                            resultConverted.Image = (Bitmap)this.barcodeWriter.Encode(barcodeType, data);
                            if (this.barcodeWriter.IncludeLabel) {
                                // With a visible label at 0°, the draw position moves left by the
                                // left margin minus 8, rounded away from zero. A margin of 20.5
                                // gives 12.5, which rounds to 13. A label above the bars also
                                // moves the position up by the label height.
                                if (angle == 0) {
                                    PointerTracking.LocationTracker.MoveBy(-(int)Math.Round(this.barcodeWriter.GetLeftMargin() - 8f, 0, MidpointRounding.AwayFromZero), 0f);
                                    if (this.barcodeWriter.LabelPosition == LabelPosition.TOPCENTER || this.barcodeWriter.LabelPosition == LabelPosition.TOPLEFT || this.barcodeWriter.LabelPosition == LabelPosition.TOPRIGHT) {
                                        PointerTracking.LocationTracker.MoveBy(0f, -this.barcodeWriter.GetLabelHeight());
                                    }
                                }
                                else if (angle == 90) {
                                    PointerTracking.LocationTracker.MoveBy(-this.barcodeWriter.LabelFont.Height, -(int)Math.Round(this.barcodeWriter.GetLeftMargin(), 0, MidpointRounding.AwayFromZero));
                                }
                                else if (angle != 270 && angle == 180) {
                                    PointerTracking.LocationTracker.MoveBy(-this.barcodeWriter.LabelFont.Height, -(int)Math.Round(this.barcodeWriter.GetLeftMargin(), 0, MidpointRounding.AwayFromZero));
                                }
                            }
                            // The context origin tracks the smallest X and Y reached. Each axis is
                            // lowered, and floored to whole dots, only when the current location
                            // lies beyond it.
                            if (TextScanning.ScanContext.GetOrigin().X > PointerTracking.LocationTracker.Location.X) {
                                TextScanning.ScanContext.SetOrigin(new Point((int)Math.Floor(PointerTracking.LocationTracker.Location.X), TextScanning.ScanContext.GetOrigin().Y));
                            }
                            if (TextScanning.ScanContext.GetOrigin().Y > PointerTracking.LocationTracker.Location.Y) {
                                TextScanning.ScanContext.SetOrigin(new Point(TextScanning.ScanContext.GetOrigin().X, (int)Math.Floor(PointerTracking.LocationTracker.Location.Y)));
                            }
                            if (graphics != null) {
                                using (ImageAttributes imageAttributes = new ImageAttributes()) {
                                    // White is the color key, so white pixels of the barcode image
                                    // are not painted and whatever is already on the surface shows
                                    // through.
                                    imageAttributes.SetColorKey(Color.White, Color.White);
                                    // When LabelSettingsHolder has a location, the image is drawn
                                    // with its bottom edge at the tracked Y. The location moves up
                                    // by the image height, the image is drawn, and the location
                                    // moves back, so the tracker ends where it started.
                                    if (CursorPlacement.LabelSettingsHolder.Location != PointF.Empty) {
                                        PointerTracking.LocationTracker.MoveBy(0f, -resultConverted.Image.Height);
                                    }
                                    // Coordinates round away from zero: 10.5 becomes 11 and -10.5
                                    // becomes -11.
                                    Point point = new Point((int)Math.Round(PointerTracking.LocationTracker.Location.X, 0, MidpointRounding.AwayFromZero), (int)Math.Round(PointerTracking.LocationTracker.Location.Y, 0, MidpointRounding.AwayFromZero));
                                    graphics.DrawImage(resultConverted.Image, new System.Drawing.Rectangle(point, resultConverted.Image.Size), 0, 0, resultConverted.Image.Width, resultConverted.Image.Height, GraphicsUnit.Pixel, imageAttributes);
                                    if (CursorPlacement.LabelSettingsHolder.Location != PointF.Empty) {
                                        PointerTracking.LocationTracker.MoveBy(0f, resultConverted.Image.Height);
                                    }
                                }
                            }
                            // The frame size only grows here, to cover the image's right and
                            // bottom edges, rounded up. X 100.2 plus width 50 gives 150.2, so a
                            // narrower frame becomes 151 wide.
                            if (PointerTracking.LocationTracker.Location.X + resultConverted.Image.Width > TextScanning.ScanContext.GetFrameSize().Width) {
                                TextScanning.ScanContext.SetFrameSize(new Size((int)Math.Ceiling(PointerTracking.LocationTracker.Location.X + resultConverted.Image.Width), TextScanning.ScanContext.GetFrameSize().Height));
                            }
                            if (PointerTracking.LocationTracker.Location.Y + resultConverted.Image.Height > TextScanning.ScanContext.GetFrameSize().Height) {
                                TextScanning.ScanContext.SetFrameSize(new Size(TextScanning.ScanContext.GetFrameSize().Width, (int)Math.Ceiling(PointerTracking.LocationTracker.Location.Y + resultConverted.Image.Height)));
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                // Every failure is passed to the caller, including NotSupportExcetion for
                // unsupported types. Input consumed before the failure stays consumed.
                throw ex;
            }
        }
        /// <summary>
        /// Parses and draws a matrix symbol with its own encoder. It skips the leading tokens,
        /// derives a module size from the DPI or an explicit value, reads the data, sets encoder
        /// flags from a mode character, and fills one square per set grid cell. It returns without
        /// drawing when the field-data boundary does not follow or the data is empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessMatrixCode(object graphicsObject) {
            try {
                // A new builder is made for each field, so level flags set below do not carry over
                // to the next symbol.
                App.Licensing.Host.FontFlagsBuilder encoder = new App.Licensing.Host.FontFlagsBuilder();
                // Each of two optional tokens is consumed only when the next character is not
                // entry 7500, and each is followed by one token that is always consumed. Between
                // two and four tokens are skipped, depending on the input.
                if (TextScanning.ScanContext.PeekChars(1) != Resources2.StringTable.Get(7500)) {
                    TextScanning.ScanContext.ReadUntil("");
                }
                TextScanning.ScanContext.ReadUntil("");
                if (TextScanning.ScanContext.PeekChars(1) != Resources2.StringTable.Get(7500)) {
                    TextScanning.ScanContext.ReadUntil("");
                }
                TextScanning.ScanContext.ReadUntil("");
                string text = string.Empty;
                // The default module size depends on the printer DPI: 150 gives 1, 200 gives 2,
                // 600 gives 6, and any other value gives 3.
                float moduleSize = 3f;
                if (WELVOBEX.ZPL.ZplConverter.Information.ZplDPI == 150f) {
                    moduleSize = 1f;
                }
                else if (WELVOBEX.ZPL.ZplConverter.Information.ZplDPI == 200f) {
                    moduleSize = 2f;
                }
                else if (WELVOBEX.ZPL.ZplConverter.Information.ZplDPI == 600f) {
                    moduleSize = 6f;
                }
                // An explicit value read up to the field-data boundary overrides the DPI default.
                // A non-numeric value makes Convert.ToSingle throw FormatException, which reaches
                // the caller.
                if (TextScanning.ScanContext.PeekChars(1) != Resources2.StringTable.Get(7500)) {
                    text = TextScanning.ScanContext.ReadUntil(TextScanning.ScanContext.Separator + Resources2.StringTable.Get(26126));
                    moduleSize = Convert.ToSingle(text, TextScanning.ScanContext.GetCulture());
                }
                // The module size is scaled by the spacing, so DPI 200 at spacing 2 gives a module
                // size of 4.
                moduleSize *= TextScanning.ScanContext.GetSpacing();
                // If the field-data boundary does not come next, nothing more is read and no
                // symbol is drawn.
                if (TextScanning.ScanContext.PeekChars(3) != TextScanning.ScanContext.Separator + Resources2.StringTable.Get(26126)) {
                    return;
                }
                TextScanning.ScanContext.ReadUntil("");
                TextScanning.ScanContext.ReadUntil("");
                TextScanning.ScanContext.ReadUntil("");
                text = TextScanning.ScanContext.ReadUntil(TextScanning.ScanContext.Separator + Resources2.StringTable.Get(26158));
                if (text.Length <= 0) {
                    return;
                }
                // A first character equal to entry 8382 is rejected with an exception before any
                // encoding.
                if (text.Substring(0, 1) == Resources2.StringTable.Get(8382)) {
                    throw new Exception(Resources2.StringTable.Get(34148));
                }
                MatrixGrid grid;
                // A leading mode character is always removed. Entries 110 and 104 add flags to the
                // encoder level, entry 92 leaves the level as it is, and any other character sets
                // Primary alone. Afterwards, if the second character of the remaining text equals
                // entry 7500, the first two characters are dropped.
                if (text.Substring(0, 1) != Resources2.StringTable.Get(7500)) {
                    string mode = text.Substring(0, 1);
                    if (mode == Resources2.StringTable.Get(110)) {
                        encoder.SetLevel(encoder.GetLevel() | (ZplFlags.MarkerCode.Primary | ZplFlags.MarkerCode.Secondary));
                        text = text.Substring(1);
                    }
                    else if (mode == Resources2.StringTable.Get(92)) {
                        encoder.SetLevel(encoder.GetLevel());
                        text = text.Substring(1);
                    }
                    else if (mode == Resources2.StringTable.Get(104)) {
                        encoder.SetLevel(encoder.GetLevel() | ZplFlags.MarkerCode.Secondary);
                        text = text.Substring(1);
                    }
                    else {
                        encoder.SetLevel(ZplFlags.MarkerCode.Primary);
                        if (text.Substring(0, 1) != Resources2.StringTable.Get(7500)) {
                            text = text.Substring(1);
                        }
                    }
                    if (text.Length > 1 && text.Substring(1, 1) == Resources2.StringTable.Get(7500)) {
                        text = text.Substring(2);
                    }
                }
                else {
                    // Data that starts with entry 7500 sets the level to Secondary alone and is
                    // not shortened here.
                    encoder.SetLevel(ZplFlags.MarkerCode.Secondary);
                }
                // One more leading character is removed if it equals any of four entries. For
                // empty text the prefix is null, which matches none of them.
                string prefix = text.Length > 0 ? text.Substring(0, 1) : null;
                if (prefix == Resources2.StringTable.Get(8764) || prefix == Resources2.StringTable.Get(6928) || prefix == Resources2.StringTable.Get(6934) || prefix == Resources2.StringTable.Get(8656)) {
                    text = text.Substring(1);
                }
                // The same two entries as in the linear path are removed before the text is passed
                // to the encoder.
                text = text.Replace(Resources2.StringTable.Get(15084), "").Replace(Resources2.StringTable.Get(15078), "");
                grid = encoder.Encode(text);
                // A null grid raises an exception instead of returning silently.
                if (grid == null) {
                    throw new Exception(Resources2.StringTable.Get(34204));
                }
                // The bitmap is square: the grid dimension times the module size plus one, rounded
                // up, so dimension 21 at module size 4 gives 85 by 85.
                int width = (int)Math.Ceiling(grid.GetGrid().Dimension() * moduleSize + 1f);
                int height = (int)Math.Ceiling(grid.GetGrid().Dimension() * moduleSize + 1f);
                using (Bitmap bitmap = new Bitmap(width, height)) {
                    using (Graphics graphics = Graphics.FromImage(bitmap)) {
                        // A set cell is painted black at x times and y times the module size.
                        // Unset cells keep the new bitmap's initial pixels.
                        for (int y = 0; y < grid.GetGrid().Dimension(); y++) {
                            for (int x = 0; x < grid.GetGrid().Dimension(); x++) {
                                if (grid.GetGrid()[x, y]) {
                                    graphics.FillRectangle(Brushes.Black, x * moduleSize, y * moduleSize, moduleSize, moduleSize);
                                }
                            }
                        }
                    }
                    // Drawing uses the same white color key and bottom-edge adjustment as
                    // Processing. There is no label offset here, and the context origin is not
                    // changed.
                    if (graphicsObject != null) {
                        using (ImageAttributes imageAttributes = new ImageAttributes()) {
                            imageAttributes.SetColorKey(Color.White, Color.White);
                            if (CursorPlacement.LabelSettingsHolder.Location != PointF.Empty) {
                                PointerTracking.LocationTracker.MoveBy(0f, -bitmap.Height);
                            }
                            Point point = new Point((int)Math.Round(PointerTracking.LocationTracker.Location.X, 0, MidpointRounding.AwayFromZero), (int)Math.Round(PointerTracking.LocationTracker.Location.Y, 0, MidpointRounding.AwayFromZero));
                            ((Graphics)graphicsObject).DrawImage(bitmap, new System.Drawing.Rectangle(point, bitmap.Size), 0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel, imageAttributes);
                            if (CursorPlacement.LabelSettingsHolder.Location != PointF.Empty) {
                                PointerTracking.LocationTracker.MoveBy(0f, bitmap.Height);
                            }
                        }
                    }
                    // The frame grows to the symbol's right and bottom edges by the same
                    // rounding-up rule as the linear path.
                    if (PointerTracking.LocationTracker.Location.X + bitmap.Width > TextScanning.ScanContext.GetFrameSize().Width) {
                        TextScanning.ScanContext.SetFrameSize(new Size((int)Math.Ceiling(PointerTracking.LocationTracker.Location.X + bitmap.Width), TextScanning.ScanContext.GetFrameSize().Height));
                    }
                    if (PointerTracking.LocationTracker.Location.Y + bitmap.Height > TextScanning.ScanContext.GetFrameSize().Height) {
                        TextScanning.ScanContext.SetFrameSize(new Size(TextScanning.ScanContext.GetFrameSize().Width, (int)Math.Ceiling(PointerTracking.LocationTracker.Location.Y + bitmap.Height)));
                    }
                }
            }
            catch (Exception ex) {
                // Failures pass to the caller, and the tokens and data read before the failure
                // stay consumed.
                throw ex;
            }
        }
        /// <summary>
        /// Draws a symbol through an encoder type found by reflection in an already loaded assembly
        /// whose full name starts with entry 26440. It reads height and mode, scales the height by
        /// a factor for the mode, and consumes the data. It then creates an options object, sets
        /// two of its properties by name, and invokes a method taking a string and the options that
        /// returns the bitmap. A missing assembly, type, options object or method ends the call
        /// quietly after the data has been consumed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessExternalMatrixCode(object graphicsObject) {
            try {
                string[] parameters = TextScanning.ScanContext.ReadUntil(TextScanning.ScanContext.Separator + Resources2.StringTable.Get(26126)).Split(new char[] { ',' });
                Rotation.RotationSource.GetRotation();
                // The height defaults to the tuned bar height, and index 1 overrides it without
                // the 3200 cap used by the linear path.
                int height = SignalTuning.SignalTuner.GetBarHeight();
                if (parameters.Length > 1 && parameters[1].Trim().Length > 0) {
                    height = Convert.ToInt32(parameters[1], TextScanning.ScanContext.GetCulture());
                }
                // The spacing is truncated before the multiplication, so at spacing 2.5 a height
                // of 100 becomes 200, not 250.
                height *= (int)TextScanning.ScanContext.GetSpacing();
                int mode = 0;
                if (parameters.Length > 2 && parameters[2].Trim().Length > 0) {
                    // Characters are removed from the end until the value parses, so "50x" becomes
                    // 50. If every character is removed without a successful parse, the mode stays
                    // 0.
                    while (parameters[2].Length > 0) {
                        try {
                            mode = Convert.ToInt32(parameters[2], TextScanning.ScanContext.GetCulture());
                            break;
                        }
                        catch {
                            parameters[2] = parameters[2].Substring(0, parameters[2].Length - 1);
                        }
                    }
                }
                // For a height of 100, mode 0 gives 80, 50 gives 91, 80 gives 96, 100 gives 114
                // and 200 gives 101. Every other mode leaves the height unchanged.
                if (mode == 0) {
                    height = (int)Math.Round(height * 0.80380577f, 0, MidpointRounding.AwayFromZero);
                }
                else if (mode == 50) {
                    height = (int)Math.Round(height * 0.9120735f, 0, MidpointRounding.AwayFromZero);
                }
                else if (mode == 80) {
                    height = (int)Math.Round(height * 0.96456695f, 0, MidpointRounding.AwayFromZero);
                }
                else if (mode == 100) {
                    height = (int)Math.Round(height * 1.1351706f, 0, MidpointRounding.AwayFromZero);
                }
                else if (mode == 200) {
                    height = (int)Math.Round(height * 1.0051706f, 0, MidpointRounding.AwayFromZero);
                }
                // If the field-data boundary does not come next, the call returns and the data is
                // not consumed.
                if (TextScanning.ScanContext.PeekChars(3) != TextScanning.ScanContext.Separator + Resources2.StringTable.Get(26126)) {
                    return;
                }
                TextScanning.ScanContext.ReadUntil("");
                TextScanning.ScanContext.ReadUntil("");
                TextScanning.ScanContext.ReadUntil("");
                string data = TextScanning.ScanContext.ReadUntil(TextScanning.ScanContext.Separator + Resources2.StringTable.Get(26158));
                data = data.Replace(Resources2.StringTable.Get(15084), "").Replace(Resources2.StringTable.Get(15078), "");
                if (data.Length <= 0) {
                    return;
                }
                // Mode 140 consumes the data and draws nothing.
                if (mode == 140) {
                    return;
                }
                ParallelQuery<Assembly> parallelQuery = AppDomain.CurrentDomain.GetAssemblies().AsParallel<Assembly>()
                                                         .Where(assembly => assembly.FullName.StartsWith(Resources2.StringTable.Get(26440)));
                // If no matching assembly is loaded, the call returns without an exception and
                // without drawing.
                if (parallelQuery.Count<Assembly>() <= 0) {
                    return;
                }
                // The encoder is created once from the first matching assembly and reused. If
                // CreateInstance returns null, the field stays null and creation is tried again on
                // the next field.
                if (this.matrixEncoder == null) {
                    this.matrixEncoder = parallelQuery.ToArray<Assembly>()[0].CreateInstance(Resources2.StringTable.Get(34244));
                }
                if (this.matrixEncoder != null) {
                    // A new options object is created for every field, so no option values carry
                    // over from an earlier symbol.
                    object options = parallelQuery.ToArray<Assembly>()[0].CreateInstance(Resources2.StringTable.Get(34310));
                    if (options != null) {
                        // The first named property receives the scaled height and the second
                        // receives 0, and a property that does not exist is skipped. A property
                        // that cannot hold an Int32 makes SetValue throw ArgumentException.
                        PropertyInfo property = options.GetType().GetProperty(Resources2.StringTable.Get(34390));
                        if (property != null) {
                            property.SetValue(options, height, null);
                        }
                        property = options.GetType().GetProperty(Resources2.StringTable.Get(34414));
                        if (property != null) {
                            property.SetValue(options, 0, null);
                        }
                        // The method must match the exact parameter types, string and the runtime
                        // type of the options object. If no such method exists, nothing is drawn.
                        MethodInfo method = this.matrixEncoder.GetType().GetMethod(Resources2.StringTable.Get(34438), new Type[]
                        {
                        typeof(string),
                        options.GetType()
                        });
                        if (method != null) {
                            // An exception thrown inside the invoked method arrives wrapped in
                            // TargetInvocationException, and a result that is not a Bitmap fails
                            // the cast. The bitmap is disposed after drawing and measuring.
                            using (Bitmap bitmap = (Bitmap)method.Invoke(this.matrixEncoder, new object[]
                            {
                            data,
                            options
                            })) {
                                // The placement and bottom-edge adjustment match the other two
                                // paths, and the context origin is not changed here either.
                                if (graphicsObject != null) {
                                    using (ImageAttributes imageAttributes = new ImageAttributes()) {
                                        imageAttributes.SetColorKey(Color.White, Color.White);
                                        if (CursorPlacement.LabelSettingsHolder.Location != PointF.Empty) {
                                            PointerTracking.LocationTracker.MoveBy(0f, -bitmap.Height);
                                        }
                                        Point point = new Point((int)Math.Round(PointerTracking.LocationTracker.Location.X, 0, MidpointRounding.AwayFromZero), (int)Math.Round(PointerTracking.LocationTracker.Location.Y, 0, MidpointRounding.AwayFromZero));
                                        ((Graphics)graphicsObject).DrawImage(bitmap, new System.Drawing.Rectangle(point, bitmap.Size), 0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel, imageAttributes);
                                        if (CursorPlacement.LabelSettingsHolder.Location != PointF.Empty) {
                                            PointerTracking.LocationTracker.MoveBy(0f, bitmap.Height);
                                        }
                                    }
                                }
                                if (PointerTracking.LocationTracker.Location.X + bitmap.Width > TextScanning.ScanContext.GetFrameSize().Width) {
                                    TextScanning.ScanContext.SetFrameSize(new Size((int)Math.Ceiling(PointerTracking.LocationTracker.Location.X + bitmap.Width), TextScanning.ScanContext.GetFrameSize().Height));
                                }
                                if (PointerTracking.LocationTracker.Location.Y + bitmap.Height > TextScanning.ScanContext.GetFrameSize().Height) {
                                    TextScanning.ScanContext.SetFrameSize(new Size(TextScanning.ScanContext.GetFrameSize().Width, (int)Math.Ceiling(PointerTracking.LocationTracker.Location.Y + bitmap.Height)));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                // Failures pass to the caller, including exceptions raised by the reflected
                // encoder.
                throw ex;
            }
        }
        /// <summary>
        /// LicenseManager.Validate uses the provider named in the class attribute and throws
        /// LicenseException when no valid license is granted. Bootstrapper.Run is reached only
        /// after validation succeeds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BarcodeLabelControl() {
            LicenseManager.Validate(typeof(BarcodeLabelControl));
            LicenseSupport.Bootstrapper.Run();
        }
        /// <summary>
        /// The static constructor runs once, before the first instance is created or any static
        /// member is used, so Initializer.Initialize runs before the static accessors and the
        /// instance constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static BarcodeLabelControl() {
            Startup.Initializer.Initialize();
        }
    }
}
