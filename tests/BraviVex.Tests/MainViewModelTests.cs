using System;
using System.Collections.Generic;
using BraviVex.Models;
using Xunit;

namespace BraviVex.Tests
{
    public class MainViewModelTests
    {
        [Fact]
        public void UnitSwitchesTheTensionRowsBetweenMPaAndKgS()
        {
            var viewModel = new MainViewModel();
            var row = new InkData { PROJ_EFFORT = 40, MSR_EFFORT = 25 };
            viewModel.InkData.Add(row);
            var changed = new List<string>();
            row.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            viewModel.Unit = 1;
            Assert.Equal(408, row.PROJ_EFFORT);
            Assert.Equal(255, row.MSR_EFFORT);
            Assert.Contains("PROJ_EFFORT", changed);
            Assert.Contains("MSR_EFFORT", changed);

            viewModel.Unit = 0;
            Assert.Equal(40, row.PROJ_EFFORT);
            Assert.Equal(25, row.MSR_EFFORT);

            Assert.Throws<Exception>(() => viewModel.Unit = 2);
            Assert.Equal(2, viewModel.Unit);
        }
    }
}
