/*
 * Settings of one stream panel, serialized with XmlSerializer by Form1 on close and read back on
 * show; AdditionalConversions nests the states of extra stream tabs and stays null when there are
 * none.
 */
namespace NDIAudioEmbedder
{
    public class State
    {
        public string NdiName { get; set; }
        public string InputType { get; set; }
        public string ReaperName { get; set; }
        public int Latency { get; set; }
        public int FirstAsioChannelIndex { get; set; }
        public int AsioNumChannels { get; set; }
        public string AsioDriver { get; set; }
        public string WasapiDriver { get; set; }
        public int WasapiNumChannels { get; set; }
        public bool AutoStart { get; set; }
        public string NdiInputName { get; set; }
        public State [] AdditionalConversions { get; set; }
    }
}
