/*
 * Tests two EvratixApp behaviours. A second instance is refused while another handle holds the
 * lock file, and a platform suspend reaches the app's suspend tasks. InstanceLimitedApp runs only
 * the Evratix.Begin section and records when a suspend arrives.
 */
using System;
using System.IO;
using PRIRORA.GarvaNia;
using Xunit;

namespace ControlRoomCore.Tests
{
    /// <summary>
    /// An EvratixApp limited to one instance by the given lock file; it runs only the Evratix.Begin
    /// section, whose first step is the instance check.
    /// </summary>
    internal sealed class InstanceLimitedApp : EvratixApp
    {
        private readonly string m_lockFileName;

        public InstanceLimitedApp(string lockFileName)
        {
            m_lockFileName = lockFileName;
        }

        public bool Suspended { get; private set; }

        protected override void ConfigureInitParameters()
        {
            InitParameters.AddParameter("Instances.InstanceLockFileName", m_lockFileName);
        }

        /// <summary>
        /// The parameters are added before the Begin section runs, so its instance check finds the
        /// lock file name.
        /// </summary>
        public void PerformEvratixBegin()
        {
            ConfigureInitParameters();
            ConfigureInitOrder();
            GetEvratixAppBeginInitSection().PerformInit(InitParameters);
        }

        public void InformLifetimeManagement()
        {
            InformLifetimeManagement(InitParameters);
        }

        protected override void DoSuspendTasks(object sender, EventArgs eventArgs)
        {
            // The base suspend work runs first; Suspended is set only after it returns.
            base.DoSuspendTasks(sender, eventArgs);
            Suspended = true;
        }
    }

    public class AppInstanceLockTests
    {
        [Fact]
        public void ASecondInstanceIsRefusedWhileTheLockFileIsHeld()
        {
            // A fresh GUID for each run keeps parallel or repeated runs from sharing a lock file.
            var lockFileName = Path.Combine(Path.GetTempPath(), "AppInstanceLockTests." + Guid.NewGuid().ToString("N"));
            try
            {
                // Opened with FileShare.None, so the app's own open fails with an IOException,
                // which the test expects as the inner exception.
                using (new FileStream(lockFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
                {
                    var ex = Assert.Throws<MultipleInstancesForbiddenException>(() => new InstanceLimitedApp(lockFileName).PerformEvratixBegin());
                    Assert.IsAssignableFrom<IOException>(ex.InnerException);
                }
            }
            finally
            {
                File.Delete(lockFileName);
            }
        }

        [Fact]
        public void APlatformSuspendReachesTheApplicationsSuspendTasks()
        {
            // The Begin section never runs here, so the lock file name is never opened.
            var app = new InstanceLimitedApp("unused");
            app.InformLifetimeManagement();

            PRIRORA.UtilsLib.Platform.LifetimeManagement.InformSuspend();

            Assert.True(app.Suspended);
        }
    }
}
