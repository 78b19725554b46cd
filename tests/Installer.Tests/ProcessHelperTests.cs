using System;
using BRIVAVIK.Installer.Common;
using Xunit;

namespace Installer.Tests
{
    public class ProcessHelperTests
    {
        [Fact]
        public void AnyOtherExitCodeIsCancelled()
        {
            // The command exits with code 3, and an exit code like this is reported as an error
            // message.
            var ex = Assert.Throws<OperationCanceledException>(() => ProcessHelper.LaunchProces("sh", "-c \"exit 3\"", true));
            Assert.Equal("Process cancelled or finished with errors", ex.Message);
        }

        [Fact]
        public void AProgramThatCannotStartIsCancelledByUser()
        {
            // A program that fails to start is reported as cancelled by the user, not as finished
            // with errors.
            var ex = Assert.Throws<OperationCanceledException>(() => ProcessHelper.LaunchProces("/nonexistent/setup.exe", ""));
            Assert.Equal("Process cancelled by user", ex.Message);
        }
    }
}
