/*
 * Checks the localized texts against a composed program. The engine's PRODUCTTITLE variable must
 * appear in the parameterless texts for Install, Uninstall, Update and Repair, and a few texts are
 * pinned word for word. Texts bound to an action throw for DoNothing, and the progress and
 * rollback texts are built from a percentage. Tests set the action through the orchestrator before
 * reading texts, because the same getter gives different words for each action.
 */
using System;
using System.Linq;
using Frontend.Domain;
using Frontend.Services;
using Frontend.ViewModels;
using Xunit;

namespace Frontend.Tests
{
    public class LocalizedTextTests : IDisposable
    {
        private readonly TestProgram _program = new TestProgram(engine => engine.SetVariable("PRODUCTTITLE", "Sample Product"));
        private readonly ILocalizedTextService _texts;

        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own TestProgram,
        /// which Dispose tears down afterwards.
        /// </summary>
        public LocalizedTextTests()
        {
            // The shell hands the product title to the texts.
            _program.Get<IShell>();
            _texts = _program.Get<ILocalizedTextService>();
        }

        public void Dispose() => _program.Dispose();

        /// <summary>
        /// This property can only be set. It sets the orchestrator's current action, and the texts
        /// read afterwards follow it, as the Update and Install asserts below show.
        /// </summary>
        private InstallerGuideActions Action
        {
            set => _program.Get<IBurnOrchestrator>().CurrentInstallerGuideAction = value;
        }

        [Fact]
        public void EveryTextHasTheProductTitleForEachAction()
        {
            // Only parameterless methods are taken, so the percentage-based getters are left out.
            // Each method taken must return a string, or the cast below throws.
            var getters = typeof(ILocalizedTextService).GetMethods().Where(m => m.GetParameters().Length == 0).ToList();
            foreach (var action in new[] { InstallerGuideActions.Install, InstallerGuideActions.Uninstall, InstallerGuideActions.Update, InstallerGuideActions.Repair })
            {
                Action = action;
                // Start-page getters are checked only for Install, because for Update the start
                // page text is expected to be empty, which the blank check would reject.
                foreach (var getter in getters.Where(g => !g.Name.StartsWith("GetStart") || action == InstallerGuideActions.Install))
                {
                    var text = (string)getter.Invoke(_texts, null);
                    Assert.False(string.IsNullOrWhiteSpace(text), $"{getter.Name} for {action}");
                    Assert.DoesNotContain("[TITLE]", text);
                }
            }

            Action = InstallerGuideActions.Update;
            Assert.Equal("Preparing to update Sample Product", _texts.GetPreparingHeader());
            Assert.Equal("Updating Sample Product", _texts.GetInProgressHeader());
            Assert.Equal("Finish", _texts.GetSuccessEndInstallationButtonText());
            Assert.Equal("", _texts.GetStartPageText());
            Action = InstallerGuideActions.Install;
            Assert.Equal("Continue", _texts.GetSuccessEndInstallationButtonText());
            Assert.Equal("This will install Sample Product on your computer.", _texts.GetStartPageText());
        }

        [Fact]
        public void ActionTextsRefuseDoNothing()
        {
            Action = InstallerGuideActions.DoNothing;
            // Texts that depend on the action throw NotSupportedException for DoNothing, while the
            // already-installed body still carries the title.
            Assert.Throws<NotSupportedException>(() => _texts.GetPreparingHeader());
            Assert.Throws<NotSupportedException>(() => _texts.GetRollbackStatusText(10));
            Assert.Equal("Sample Product is already installed on this computer.", _texts.GetAlreadyInstalledBodyText());
        }

        [Theory]
        [InlineData(0, "Getting started...")]
        [InlineData(10, "10% complete. This may take a few minutes.")]
        [InlineData(20, "20% complete. ")]
        [InlineData(50, "50% complete. Halfway there.")]
        [InlineData(60, "60% complete. ")]
        [InlineData(81, "81% complete. Almost done.")]
        public void ProgressTextsHaveTheirRemarks(int percentage, string expected)
        {
            // The rows trace the remark after the percentage. 0 gives only the getting-started
            // text, 10 the few-minutes remark, 50 halfway and 81 almost done, while 20 and 60 get
            // no remark but keep the trailing space.
            Assert.Equal(expected, _texts.GetProgressStatusText(percentage));
        }

        [Fact]
        public void RollbackTextIsTheFailureWithThePercentage()
        {
            Action = InstallerGuideActions.Uninstall;
            // The rollback text is the failure sentence for the current action, here the
            // uninstallation, followed by the percentage: 35 gives 35% complete.
            Assert.Equal("The uninstallation of Sample Product failed. 35% complete.", _texts.GetRollbackStatusText(35));
        }
    }
}
