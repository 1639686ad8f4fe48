/*
 * Exercises DCM3's bias, option, data-checking and journal calls, each test on its own disposable
 * DCM3 so no setting carries from one test to the next. Biases are attached to nodes registered
 * through AddG, ParameterNode or AddV, then read back per node and listed per bias type. Options
 * are read as defaults and current states, then changed and checked through the returned change
 * flag. Journaling is switched on, fed one call, switched off and fed another, so only one
 * DCM3_add_g line may reach the target.
 */
using System.IO;
using DraveVia;
using Xunit;

namespace DraveVia.Tests
{
    /// <summary>
    /// Biases, options, data checking and the solver's own journal, through DCM3 on the solver
    /// stand-in.
    /// </summary>
    public class SettingsTests
    {
        [Fact]
        public void BiasesAreHeldPerNodeAndRemovedByType()
        {
            using var dcm = new DCM3();
            // The plain objects serve as node identities: g and other through AddG, p through
            // ParameterNode with g as its second argument, and v through AddV. The node other
            // never gets a bias, so it must stay out of the Strong list.
            object g = new object(), other = new object(), p = new object(), v = new object();
            dcm.AddG(g);
            dcm.AddG(other);
            dcm.ParameterNode(p, g, null);
            dcm.AddV(v);

            // g receives two biases with different components; the second AddBias adds to the
            // first rather than replacing it, as the count of 2 from EnquireBiases shows.
            Assert.Equal(DCM3.Outcome.Succeeded, dcm.AddBias(g, DCM3.Bias.Strong, 2.5, DCM3.BiasComponent.Axis));
            Assert.Equal(DCM3.Outcome.Succeeded, dcm.AddBias(g, DCM3.Bias.Weak, 1.0, DCM3.BiasComponent.Whole));
            Assert.Equal(DCM3.Outcome.Succeeded, dcm.AddBias(p, DCM3.Bias.Weak, 0.5));
            Assert.Equal(DCM3.Outcome.Succeeded, dcm.AddBias(v, DCM3.Bias.Strong, 4.0));
            Assert.Equal(DCM3.Outcome.Succeeded, dcm.UseBias(DCM3.Bias.Strong | DCM3.Bias.Weak));

            // EnquireBiases returns the count and fills parallel arrays in the order the biases
            // were added: index 0 holds Strong, 2.5 and Axis, and index 1 holds Weak, 1.0 and
            // Whole.
            Assert.Equal(2, dcm.EnquireBiases(g, out var biases, out var values, out var components));
            Assert.Equal(new[] { DCM3.Bias.Strong, DCM3.Bias.Weak }, biases);
            Assert.Equal(new[] { 2.5, 1.0 }, values);
            Assert.Equal(new[] { DCM3.BiasComponent.Axis, DCM3.BiasComponent.Whole }, components);
            Assert.Equal(1, dcm.EnquireBiases(p, out var pBiases, out var pValues));
            Assert.Equal(new[] { DCM3.Bias.Weak }, pBiases);
            Assert.Equal(new[] { 0.5 }, pValues);
            Assert.Equal(1, dcm.EnquireBiases(v, out _, out var vValues));
            Assert.Equal(new[] { 4.0 }, vValues);

            // Each list call filters by node kind and bias type, so other, added with AddG but
            // unbiased, must not appear beside g.
            dcm.ListBiasedGNodes(DCM3.Bias.Strong, out object[] strong);
            Assert.Equal(new[] { g }, strong);
            dcm.ListBiasedPNodes(DCM3.Bias.Weak, out object[] weakP);
            Assert.Equal(new[] { p }, weakP);
            dcm.ListBiasedVNodes(DCM3.Bias.Strong, out object[] strongV);
            Assert.Equal(new[] { v }, strongV);

            // RemoveAllBias clears one bias type across all nodes: g drops Weak and keeps Strong,
            // and p, whose only bias was Weak, leaves the Weak list, which then counts 0.
            Assert.Equal(DCM3.Outcome.Succeeded, dcm.RemoveAllBias(DCM3.Bias.Weak));
            Assert.Equal(1, dcm.EnquireBiases(g, out biases, out _, out _));
            Assert.Equal(new[] { DCM3.Bias.Strong }, biases);
            Assert.Equal(0, dcm.ListBiasedPNodes(DCM3.Bias.Weak, out _));
        }

        [Fact]
        public void OptionsAreReadBackAndDefaultsKept()
        {
            using var dcm = new DCM3();
            // Reading a default or a state changes nothing, hence OKNoChange for both, and before
            // any SetOption the state equals the default.
            Assert.Equal(DCM3.SetOptionReturn.OKNoChange, dcm.OptionDefault(1, out int rigidDefault));
            Assert.Equal(DCM3.SetOptionReturn.OKNoChange, dcm.OptionState(1, out int rigid));
            Assert.Equal(rigidDefault, rigid);

            // After the named option is set, key 1 is expected to read 0. Setting key 1 to 1 then
            // reports OKChange, and repeating the same value reports OKNoChange.
            dcm.SetOption(DCM3.Option.RigidToFixedOn);
            dcm.OptionState(1, out rigid);
            Assert.Equal(0, rigid);
            Assert.Equal(DCM3.SetOptionReturn.OKChange, dcm.SetOption(1, 1));
            Assert.Equal(DCM3.SetOptionReturn.OKNoChange, dcm.SetOption(1, 1));
            dcm.OptionDefault(1, out int stillDefault);
            Assert.Equal(rigidDefault, stillDefault);

            Assert.Equal(DCM3.Outcome.Succeeded, dcm.SetApplicationDataChecking(DCM3.DataCheckingMode.All));
        }

        [Fact]
        public void UnknownOptionKeysAndValuesAreRefused()
        {
            using var dcm = new DCM3();
            // 99 and -1 are refused as keys whether setting, reading the state or reading the
            // default. A known key with the value 7 is refused as InvalidValue instead.
            Assert.Equal(DCM3.SetOptionReturn.InvalidKey, dcm.SetOption(99, 0));
            Assert.Equal(DCM3.SetOptionReturn.InvalidKey, dcm.OptionState(-1, out _));
            Assert.Equal(DCM3.SetOptionReturn.InvalidKey, dcm.OptionDefault(99, out _));
            Assert.Equal(DCM3.SetOptionReturn.InvalidValue, dcm.SetOption(1, 7));
        }

        [Fact]
        public void TheSolverJournalsToANamedFileUntilSwitchedOff()
        {
            // GetTempFileName creates the file; the finally block deletes it even when an
            // assertion fails.
            string file = Path.GetTempFileName();
            try
            {
                using var dcm = new DCM3();
                // The AddG made while journaling is on is expected to write both DCM3_add_g and
                // DCM3_change_g_pointer. After Off, the second AddG must add no further
                // DCM3_add_g, which Assert.Single checks.
                Assert.True(dcm.JournalByName(file, DCM3.JournalOptions.On, 10));
                dcm.AddG(new object());
                Assert.True(dcm.JournalByName(null, DCM3.JournalOptions.Off, 10));
                dcm.AddG(new object());

                // The file is read before dcm is disposed at the end of the try block, so
                // switching journaling off must already have left its lines in the file.
                string[] lines = System.IO.File.ReadAllLines(file);
                Assert.Contains("DCM3_add_g", lines);
                Assert.Contains("DCM3_change_g_pointer", lines);
                Assert.Single(lines, "DCM3_add_g");
            }
            finally
            {
                System.IO.File.Delete(file);
            }
        }

        [Fact]
        public void TheSolverJournalsThroughATextWriterUntilSwitchedOff()
        {
            using var dcm = new DCM3();
            var writer = new StringWriter();
            // Follows the same sequence as the file test (on, one call, off, one call), but
            // collects the journal in a StringWriter whose text is split on newlines with empty
            // entries dropped.
            Assert.True(dcm.JournalByTextWriter(writer, DCM3.JournalOptions.On, 10));
            dcm.AddG(new object());
            Assert.True(dcm.JournalByTextWriter(null, DCM3.JournalOptions.Off, 10));
            dcm.AddG(new object());

            string[] lines = writer.ToString().Split('\n', System.StringSplitOptions.RemoveEmptyEntries);
            Assert.Single(lines, "DCM3_add_g");
        }
    }
}
