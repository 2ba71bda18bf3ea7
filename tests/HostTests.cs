/*
 * Checks the update check end to end and the pure helpers of the driver host. The update test
 * writes a shell script at Config.UpdaterPath that runs MlupdExe under Mono with xvfb-run, fills
 * the update bucket with two installers and waits for the callback. The other tests pin
 * CZNotification's listener handling and the exact hex that GetHidCode and GetMacroCode return.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using ML9Driver;
using ML9Driver.Common;
using Xunit;

namespace Tests
{
    // the programs run under Mono share one virtual display at a time
    [Collection("Mono")]
    public class HostTests
    {
        [Fact]
        public async Task CheckUpdate_AsksMlupdAndKeepsTheNewerInstaller()
        {
            // mlupd.exe beside the program, run here under Mono
            var updater = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Config.UpdaterPath);
            // exec hands the process to mono, so the script's exit code is the program's, and "$@"
            // passes on the updater's arguments.
            File.WriteAllText(updater, $"#!/bin/sh\nexec xvfb-run -a mono \"{Mono.Exe("MlupdExe")}\" \"$@\"\n");
            File.SetUnixFileMode(updater, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            var bucket = Directory.CreateDirectory(Path.Combine(Setup.StoreRoot, Config.UpdateBucket)).FullName;
            // Of 0.0.1 and 9.0.0 the check must keep 9.0.0, whose full file name LatestVer holds.
            File.WriteAllText(Path.Combine(bucket, Config.InstallerName + "0.0.1.exe"), "old");
            File.WriteAllText(Path.Combine(bucket, Config.InstallerName + "9.0.0.exe"), "new");
            var answer = new TaskCompletionSource<bool>();

            Config.CheckUpdate(newer => answer.SetResult(newer));

            // WaitAsync throws after a minute if the callback never fires.
            Assert.True(await answer.Task.WaitAsync(TimeSpan.FromMinutes(1)));
            Assert.Equal("ML903-NearLink Install 9.0.0.exe", Config.LatestVer);
        }

        [Fact]
        public void CZNotification_PostReachesEveryListenerOfThatNameUntilRemoved()
        {
            var heard = new List<object>();
            CZNotification.Add("TEST_A", obj => heard.Add(obj));
            CZNotification.Add("TEST_A", obj => heard.Add(obj.value));
            CZNotification.Add("TEST_B", obj => heard.Add("B"));

            // Both TEST_A listeners hear this post, giving the object and then its value 7; the
            // later post finds none and TEST_B is never posted, so two items.
            CZNotification.Post("TEST_A", new { value = 7 });
            Assert.Equal(2, CZNotification.RemoveAll("TEST_A"));
            CZNotification.Post("TEST_A", 1);
            CZNotification.RemoveAll("TEST_B");

            Assert.Equal(2, heard.Count);
            Assert.Equal(7, heard[1]);
        }

        [Fact]
        public void GetHidCode_SetsPressAndModifierBits()
        {
            const int A = 0x41;
            Assert.Equal("000400", HidMouseList.GetHidCode(A));
            Assert.Equal("008400", HidMouseList.GetHidCode(A, press: true));
            Assert.Equal("050304", HidMouseList.GetHidCode(A, lControl: true, lShift: true));
            Assert.Equal("", HidMouseList.GetHidCode(0xAF));
        }

        [Fact]
        public void GetMacroCode_AppendsTheDelayLowByteFirst()
        {
            // 300 is 0x012C, appended low byte first as 2c01.
            Assert.Equal("0084002c01", HidMouseList.GetMacroCode(0x41, true, 300));
            Assert.Equal("0102800a00", HidMouseList.GetMacroCode(0xA0, true, 10));
            // a media key, found after the standard table
            Assert.Equal("02E9800100", HidMouseList.GetMacroCode(0xAF, true, 1));
            Assert.Equal("", HidMouseList.GetMacroCode(0x07, true, 1));
        }
    }
}
