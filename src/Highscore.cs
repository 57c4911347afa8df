/*
 * Keeps a list of name-and-score records and stores it in a file named highscores.stuff inside the
 * Alchemist storage container. The first HighScoreKeeper built becomes the shared Instance and
 * asks the Guide for a storage device. The load callback reads a count followed by that many
 * length-prefixed strings, each an XML-serialised HighScore. Save writes the same layout, directly
 * when a connected device is known, or through the device selector otherwise. The Loading flag
 * keeps a save from starting while the load callback is still reading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;

namespace Alchemy
{
    /// <summary>
    /// A name and score pair; its public get/set properties and implicit parameterless constructor
    /// are what XmlSerializer uses to write and rebuild each record.
    /// </summary>
    public class HighScore
    {
        private string _name;
        private int _score;

        public string Name
        {
            get { return _name; }
            set 
            {
                _name = value;
            }
        }

        public int Score
        {
            get { return _score; }
            set 
            { 
                _score = value; 
            }
        }


    }
    
    /// <summary>
    /// Holder for the score list; its methods work through the static Instance rather than the
    /// object they are called on.
    /// </summary>
    public class HighScoreKeeper
    {
        public List<HighScore> PlayerScores;
        /// <summary>
        /// Set when the load selector is shown and cleared at the end of LoadCallback; Save and
        /// SaveResult write nothing while it is true.
        /// </summary>
        public bool Loading;
        public bool AddedScore;
        public HighScore LastScore;
        StorageDevice Storage;

        public static HighScoreKeeper Instance { get; set; }

        /// <summary>
        /// Only the first construction registers itself and loads. A later one leaves the existing
        /// Instance, its list and its device untouched, and its own fields stay unset.
        /// </summary>
        public HighScoreKeeper()
        {
            if (Instance == null)
            {
                Instance = this;
                Init();
            }
        }

        public void Init()
        {
            Instance.PlayerScores = new List<HighScore>();
            InitStorage();
        }

        public void InitStorage()
        {
            // Skips the request if a device is already chosen or the Guide is open. In that case
            // Loading stays false and nothing is read.
            if (Storage == null && !Guide.IsVisible)
            {
                Instance.Loading = true;
                Guide.BeginShowStorageDeviceSelector(new AsyncCallback(LoadCallback), null);
            }
        }

        void LoadCallback(IAsyncResult result)
        {
            // The device is taken from the selector only when the callback brings a completed
            // result. A null or disconnected device skips reading, but Loading is still cleared at
            // the end.
            if (result != null && result.IsCompleted)
            {
                Instance.Storage = Guide.EndShowStorageDeviceSelector(result);
            }
            if (Instance.Storage != null && Instance.Storage.IsConnected)
            {
                // Open a storage container
                using (StorageContainer container = Instance.Storage.OpenContainer("Alchemist"))
                {
                    // Get the path of the save game
                    string filename = Path.Combine(container.Path, "highscores.stuff");

                    // Open the file
                    using (BinaryReader reader = new BinaryReader(File.Open(filename, FileMode.OpenOrCreate)))
                    {
                        // Load the score

                        try
                        {
                            // OpenOrCreate gives an empty file on the first run, so ReadInt32
                            // throws at end of stream and the empty catch leaves the list empty. A
                            // failure partway through keeps the records read before it.
                            int numberOfScores = reader.ReadInt32();
                            for (int i = 0; i < numberOfScores; i++)
                            {
                                // Reads the length-prefixed string that BinaryWriter.Write(string)
                                // produced in SaveResult.
                                string XMLString = reader.ReadString();
                                HighScore Score = (HighScore)Instance.DeserializeObject(XMLString);
                                Instance.PlayerScores.Add(Score);
                            }
                        }
                        catch
                        {
                        }

                        reader.Close();
                    }
                }
            }
            Instance.Loading = false;
        }

        void Load()
        {

        }

        string UTF8ByteArrayToString(Byte[] characters)
        {

            UTF8Encoding encoding = new UTF8Encoding();
            string constructedString = encoding.GetString(characters);
            return (constructedString);
        }


        Byte[] StringToUTF8ByteArray(String pXmlString)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            Byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }

        /// <summary>
        /// Serialises a HighScore to XML in a memory stream through a UTF-8 writer and decodes the
        /// bytes back into a string. Any error is printed and null is returned.
        /// </summary>
        string SerializeObject(Object pObject)
        {
            try
            {
                String XmlizedString = null;
                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(typeof(HighScore));
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xs.Serialize(xmlTextWriter, pObject);
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
                return XmlizedString;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return null;
            }
        }

        /// <summary>
        /// Parses one XML record back into a HighScore, with DTDs rejected and no resolver for
        /// external resources. Malformed XML throws to the caller, where LoadCallback's catch ends
        /// reading.
        /// </summary>
        Object DeserializeObject(String pXmlizedString)
        {
            XmlSerializer xs = new XmlSerializer(typeof(HighScore));
            MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(pXmlizedString));
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            using (XmlReader xmlReader = XmlReader.Create(memoryStream, settings))
            {
                return xs.Deserialize(xmlReader);
            }
        }

        /// <summary>
        /// Writes at once when a connected device is known and no load is running; during a load
        /// the call does nothing. Without a device it shows the selector, unless the Guide is
        /// already open, and SaveResult writes once a device is chosen.
        /// </summary>
        public void Save()
        {
            //Save stuff
            if (Instance.Storage != null && Instance.Storage.IsConnected)
            {
                if (!Instance.Loading)
                {
                    SaveResult(null);
                }
            }
            else
            {
                try
                {
                    if (!Guide.IsVisible)
                    {
                        Guide.BeginShowStorageDeviceSelector(new AsyncCallback(SaveResult), null);
                    }
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Static so it can act as the selector callback; it stores the chosen device on Instance.
        /// It then rewrites the whole file with FileMode.Create: a count, then one XML string per
        /// score, matching what LoadCallback reads.
        /// </summary>
        public static void SaveResult(IAsyncResult result)
        {
            if (result != null && result.IsCompleted)
            {
                Instance.Storage = Guide.EndShowStorageDeviceSelector(result);
            }
            if (Instance.Storage != null && Instance.Storage.IsConnected)
            {
                if (!Instance.Loading)
                {
                    using (StorageContainer container = Instance.Storage.OpenContainer("Alchemist"))
                    {
                        // Get the path of the save game
                        string filename = Path.Combine(container.Path, "highscores.stuff");
                        try
                        {
                            if (!Instance.Loading)
                            {

                                using (BinaryWriter writer = new BinaryWriter(File.Open(filename, FileMode.Create)))
                                {

                                    // Save the score.
                                    writer.Write(Instance.PlayerScores.Count);
                                    foreach (HighScore Score in Instance.PlayerScores)
                                    {
                                        string XMLString = Instance.SerializeObject(Score);
                                        writer.Write(XMLString);
                                    }

                                    writer.Close();
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                        }
                    }
                }
            }
        }
    }
}
