/*
 * Tests the VALRENO helpers: saving and opening an object as plain and compressed files, undoing
 * and redoing a property edit, zipping a data file, naming a unique file, keeping a relative file
 * path, and refusing a licence line. Sample is a small VALRENOObject whose Name setter reports
 * each change so that undo can restore it. Each test class instance makes its own temporary
 * folder, and Dispose deletes it with its contents.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using VALRENO;
using VALRENO.Common.Belletec;
using Xunit;

namespace VO3.Tests.VALRENO
{
    /// <summary>
    /// IsReference = true makes the DataContract serializer keep object identity, so an object
    /// referenced twice is written once.
    /// </summary>
    [DataContract(IsReference = true)]
    public class Sample : VALRENOObject
    {
        private string _name;

        [DataMember]
        public string Name
        {
            get { return _name; }
            set
            {
                // SetModified runs before the field is assigned, so _name still holds the old
                // value that an undo restores; if the two lines were swapped, both arguments would
                // be the new value.
                SetModified(this, "Name", _name, value);
                _name = value;
            }
        }

        [DataMember]
        public double[] Values { get; set; }
    }

    public class VALRENOTests : IDisposable
    {
        /// <summary>
        /// A GUID folder for each test instance keeps the files of separate tests apart.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public VALRENOTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void SavedObjectOpensWithItsValues()
        {
            Sample sample = new Sample { Name = "Pond", Values = new[] { 1.5, 2.5 } };
            string plain = Path.Combine(_folder, "plain.xml");
            string compressed = Path.Combine(_folder, "compressed.valreno");

            Assert.True(Functions.SaveObject<Sample>(plain, sample));
            Assert.True(Functions.SaveCompressedObject<Sample>(compressed, sample));

            foreach (Sample opened in new[] { Functions.OpenObject<Sample>(plain), Functions.OpenCompressedObject<Sample>(compressed) })
            {
                Assert.Equal("Pond", opened.Name);
                Assert.Equal(new[] { 1.5, 2.5 }, opened.Values);
            }
        }

        [Fact]
        public void PropertyEditIsUndoneAndRedone()
        {
            // EnableUndoRedo is static, so this setting also holds for later tests. Clearing the
            // history after the first assignment leaves the edit to After as the only step for
            // Undo(1) to reverse.
            VALRENOObject.EnableUndoRedo = true;
            Sample sample = new Sample();
            sample.Name = "Before";
            sample.UndoRedo.ClearUndoRedo();

            sample.Name = "After";
            sample.UndoRedo.Undo(1);
            Assert.Equal("Before", sample.Name);

            sample.UndoRedo.Redo(1);
            Assert.Equal("After", sample.Name);
        }

        [Fact]
        public void ProjectDataFileZippedOpensBackTheSame()
        {
            string database = Path.Combine(_folder, "project.db");
            string saved = Path.Combine(_folder, "project.data");
            string opened = Path.Combine(_folder, "opened.db");
            // A fixed seed gives the same 5000 bytes on every run, and random bytes make the round
            // trip check real content rather than a repeating pattern.
            byte[] bytes = new byte[5000];
            new Random(7).NextBytes(bytes);
            File.WriteAllBytes(database, bytes);

            Functions.ZipFile(database, saved);
            Functions.UnzipFile(saved, opened);

            Assert.Equal(bytes, File.ReadAllBytes(opened));
        }

        [Fact]
        public void UniqueFileNameSkipsTakenNumbers()
        {
            File.WriteAllText(Path.Combine(_folder, "scenariosum1.txt"), "");

            // With scenariosum1.txt already taken, the expected name is scenariosum2.txt in the
            // same folder. The folder is passed with a trailing separator.
            Assert.Equal(Path.Combine(_folder, "scenariosum2.txt"), Functions.GenerateUniqueFileName(_folder + Path.DirectorySeparatorChar, "scenariosum.txt"));
        }

        [Fact]
        public void FilePathPickedAfterOpenIsKept()
        {
            string oldFile = Path.Combine(_folder, "old.stm");
            string newFile = Path.Combine(_folder, "new.stm");
            File.WriteAllText(oldFile, "");
            RelativeFilePath path = new RelativeFilePath { SaveFilePath = () => Path.Combine(_folder, "project.vo3"), RelativePath = "old.stm", AbsolutePath = oldFile };

            path.CurrentFilePath = newFile;

            Assert.Equal(newFile, path.CurrentFilePath);
        }

        [Fact]
        public void LicenceLineWithoutValidSignatureIsRefused()
        {
            string file = Path.Combine(_folder, "licence.lic");
            // The checksum line does not verify against the first line, so Parsefile is expected
            // to return no entries.
            File.WriteAllLines(file, new[] { "aid=any ver=any expiry=never hostid=any", "checksum=" + Convert.ToBase64String(new byte[128]) });

            Assert.Empty(Parser.Parsefile(file, "vo", 1.0));
        }
    }
}
