/*
 * Scans every loaded WAV file for its peak level in the background. The analyse button handler
 * passes the control's RuntimeData to AnalyzeAudio, which picks the .wav entries from FileList. On
 * a separate task it walks them through FilePreloadEnumerator, copies each file's bytes into a
 * memory stream and reads it frame by frame with NAudio, tracking the lowest and highest
 * first-channel sample.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using GothicQuestVerwaltung.Interface;
using GothicQuestVerwaltung.Model;
using NAudio.Wave;

namespace GothicQuestVerwaltung.UI
{
    /// <summary> Interaction logic for AudioEdit.xaml </summary>
    public partial class AudioEdit : IHasRuntimeData
    {
        public AudioEdit()
        {
            InitializeComponent();
        }

        /// <summary>
        /// RuntimeData must be supplied here, or set afterwards, before the analyse button is used,
        /// since AnalyzeAudio reads its FileList.
        /// </summary>
        public AudioEdit(RuntimeData inRuntimeData)
            : this()
        {
            RuntimeData = inRuntimeData;
        }

        public RuntimeData RuntimeData { get; set; }


        private void AnalyseAudio(object sender, RoutedEventArgs e)
        {
            AnalyzeAudio(RuntimeData);
        }
        
        private void StopAudioAnalyse(object sender, RoutedEventArgs e)
        {
        }

        public async Task<bool> AnalyzeAudio(RuntimeData inRuntimeData)
        {
            // Keys are matched with a case-sensitive EndsWith, so a name ending in ".WAV" is left
            // out; the list holds the file values, not the names.
            var tmpWavList = inRuntimeData.FileList.Where(inItem => inItem.Key.EndsWith(".wav")).Select(inItem => inItem.Value)
               .ToList();
            // The task is started and not awaited, so true is returned before any file has been
            // read.
            Task.Factory.StartNew(() =>
            {
                foreach (var tmpBytes in new FilePreloadEnumerator(tmpWavList, 5))
                {
                    using (MemoryStream tmpData = new MemoryStream())
                    {
                        //Wav-sample prüfen
                        tmpData.Write(tmpBytes, 0, tmpBytes.Length);
                        // Rewinding is required because writing leaves the position at the end,
                        // and the reader would then find no header to parse.
                        tmpData.Position = 0;
                        using (WaveFileReader tmpReader = new WaveFileReader(tmpData))
                        {
                            // Both bounds start at 0, so a silent file or one with no frames
                            // yields 0; only channel 0 of each frame is checked.
                            float tmpAbsMin = 0f;
                            float tmpAbsMax = 0f;
                            float[] tmpSample;
                            while ((tmpSample = tmpReader.ReadNextSampleFrame()) != null)
                            {
                                tmpAbsMin = Math.Min(tmpAbsMin, tmpSample[0]);
                                tmpAbsMax = Math.Max(tmpAbsMax, tmpSample[0]);
                            }
                            // Peak magnitude: with a minimum of -0.8 and a maximum of 0.5, the
                            // result is max(0.8, 0.5) = 0.8.
                            float tmpMax = Math.Max(tmpAbsMin * -1, tmpAbsMax);
                            tmpReader.Position = 0;
                        }
                    }
                }
            });

            return true;
        }
    }
}
