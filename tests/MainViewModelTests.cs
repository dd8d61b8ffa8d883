/*
 * Checks two things about MainViewModel without running its constructor. The first test
 * deserializes Produkte.xml exactly as the start does and requires more than one product, each
 * with a non-blank name, a two-digit procedure code and a display text of 1 to 25 characters. The
 * second builds a bare model by hand and shows that removing the last row leaves one new row.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Xunit;

namespace norleRex.Tests
{
    /// <summary>
    /// MainViewModel's constructor needs WPF, which Mono lacks: the start is checked through the
    /// Produkte.xml that the build places beside norleRex.exe, and the row commands on a model
    /// made without it, run through DelegateCommand as the constructor joins them.
    /// </summary>
    public class MainViewModelTests
    {
        [Fact]
        public void ProdukteXmlBesideTheExeLoadsAsTheStartReadsIt()
        {
            // Location is the built assembly's path, so the file is found wherever the runner
            // copies the exe.
            string FileName = Path.Combine(Path.GetDirectoryName(typeof(MainViewModel).Assembly.Location), "Produkte.xml");
            Produkte Produkte;
            using (StreamReader SR = new StreamReader(FileName))
            {
                Produkte = new XmlSerializer(typeof(Produkte)).Deserialize(SR) as Produkte;
            }
            Assert.True(Produkte.Items.Length > 1);
            foreach (ProdukteProdukt P in Produkte.Items)
            {
                Assert.False(string.IsNullOrWhiteSpace(P.name));
                // The pattern is anchored, so "07" passes while "7" or "107" fails.
                Assert.Matches(new Regex("^[0-9]{2}$"), P.verfahren);
                Assert.InRange(P.Value.Length, 1, 25);
            }
        }

        [Fact]
        public void AddAndRemoveRowsKeepOneRow()
        {
            // This skips the constructor, leaving every field at its default, so the collection
            // must be set before any command touches it.
            MainViewModel Model = (MainViewModel)FormatterServices.GetUninitializedObject(typeof(MainViewModel));
            Model.AbrechnungsCollection = new ObservableCollection<AbrechnungsnummerProdukt>();
            DelegateCommand AddCommand = new DelegateCommand((Action<object>)Delegate.CreateDelegate(typeof(Action<object>), Model, "AddCommand_Execute"));
            DelegateCommand RemoveCommand = new DelegateCommand((Action<object>)Delegate.CreateDelegate(typeof(Action<object>), Model, "RemoveCommand_Execute"));
            AddCommand.Execute(null);
            AddCommand.Execute(null);
            Assert.Equal(2, Model.AbrechnungsCollection.Count);
            AbrechnungsnummerProdukt Last = Model.AbrechnungsCollection[1];
            RemoveCommand.Execute(Model.AbrechnungsCollection[0]);
            Assert.Same(Last, Assert.Single(Model.AbrechnungsCollection));
            // Removing the only row leaves a fresh row instead of an empty list, so Single returns
            // an object other than Last.
            RemoveCommand.Execute(Last);
            Assert.NotSame(Last, Assert.Single(Model.AbrechnungsCollection));
        }
    }
}
