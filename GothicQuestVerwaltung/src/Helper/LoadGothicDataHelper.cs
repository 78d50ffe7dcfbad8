/*
 * Loads the game's script data in the background on a ThreadQueue created with 3 and reports
 * progress along the way. A first task lists every file under the configured game path, records
 * each name in FileList and queues one loader task per chunk of up to 50 script files. When the
 * queue reports all tasks finished, tmpAction builds GothicCharacter entries from CharsToLoad into
 * NPCs, then queues a task that swaps itself out of the finished event for inResponse. GetFileType
 * sorts files by extension through a table built on first use.
 */
using GothicQuestVerwaltung.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TQ;

namespace GothicQuestVerwaltung.Helper
{
    public static class LoadGothicDataHelper
    {
        public static TQ.ThreadQueue Queue { get; } = new TQ.ThreadQueue(3);

        private static List<GothicFileInfo> _fileInfos;

        public static void LoadAllGothicData()
        {
        }

        public static void LoadGothicData(RuntimeData inDataContainer, ThreadQueue.SenderHandler inResponse, Action<int, int> inUpdateProgressBar = null)
        {
            // Without a progress action the progress goes to the NPC window's bar.
            if (inUpdateProgressBar == null)
            {
                inUpdateProgressBar = (inMax, inCurrent) => inDataContainer.Event.UpdatedProgressBar(PrototypeData.NPC, inCurrent, inMax, "Laden");
            }
            inDataContainer.Event.LoadingData();
            var tmpRootPath = Settings.Instance().GothicPath;

            // The maximum starts at 51 and grows by one for each queued file chunk.
            var tmpMax = 51;
            var tmpCurrent = 0;

            // Declared before it is assigned so the lambda can refer to itself when it
            // unsubscribes.
            ThreadQueue.SenderHandler tmpAction = null;
            tmpAction = (inO, inE) =>
            {
                // Split takes a chunk size, for example 500 characters give chunks of 10, about 50
                // steps. With fewer than 50 characters the size is 0, and Split then gives one
                // character per chunk.
                foreach (var tmpCharChunk in inDataContainer.CharsToLoad.Split(inDataContainer.CharsToLoad.Count / 50))
                {
                    foreach (var tmpItem in tmpCharChunk)
                    {
                        var tmpChar = tmpItem.Item2.GetGothicChar(tmpItem.Item1, inDataContainer);
                        tmpChar._instance = tmpItem.Item2;
                        // Ids are uppercased to match the NPC lookup in FunctionCaller, and TryAdd
                        // keeps the first character for a duplicate id.
                        inDataContainer.NPCs.TryAdd(tmpChar.CharacterId?.ToUpper(), tmpChar);
                    }
                    tmpCurrent++;
                    inUpdateProgressBar(tmpMax, tmpCurrent);
                }
                inDataContainer.Event.LoadingDataFinished();

                // Queued as a task, the swap detaches tmpAction so NPCs are not built again and
                // hands the next all-tasks-finished event to inResponse.
                Queue.AddTask((inO2, inE2) =>
                {
                    Queue.AlleAufgabenBeendetEvent -= tmpAction;
                    Queue.AlleAufgabenBeendetEvent += inResponse;
                });
            };

            Queue.AddTask((inO2, inE2) =>
            {
                inUpdateProgressBar(tmpMax, 1);

                // Split(50) gives chunks of 50 files, e.g. 120 files give chunks of 50, 50 and 20
                // and so three loader tasks; file names are registered lazily as this loop
                // enumerates.
                foreach (var tmpInputFileList in ReturnDaedalusFiles(FileHelper.GetAllRelativeFilePaths(tmpRootPath), inDataContainer).Split(50))
                {
                    tmpMax++;
                    Queue.AddTask((inO3, inE3) =>
                    {
                        foreach (var tmpFileName in tmpInputFileList)
                        {
                            var tmpLoader = new LoadDaedalusFile(inDataContainer, tmpFileName);
                            tmpLoader.Run();
                        }
                        // The counter is raised from up to 3 worker threads, so atomically.
                        inUpdateProgressBar(tmpMax, System.Threading.Interlocked.Increment(ref tmpCurrent));
                    });
                }
            });
            // The NPC step is attached only after the file-listing task has been queued, and it
            // runs when the queue reports that all tasks are finished.
            Queue.AlleAufgabenBeendetEvent += tmpAction;
        }

        private static IEnumerable<string> ReturnDaedalusFiles(IEnumerable<string> inFileList, RuntimeData inDataContainer)
        {
            foreach (var tmpFile in inFileList)
            {
                // FileList is keyed by the lowercased file name; when two folders hold the same
                // name, the first path found is kept.
                var tmpFileName = Path.GetFileName(tmpFile).ToLower();

                if (inDataContainer.FileList.ContainsKey(tmpFileName) == false)
                {
                    inDataContainer.FileList.Add(tmpFileName, tmpFile);
                }

                // Every file is registered, but only Daedalus files are returned for loading.
                if (GetFileType(tmpFile).Type == GothicFileType.Deadalus)
                {
                    yield return tmpFile;
                }
            }
        }

        public static GothicFileInfo GetFileType(string inFileName)
        {
            var tmpFilename = Path.GetFileName(inFileName);
            // The extension is the lowercased text after the last dot, e.g. Startup.D gives d; a
            // name without a dot yields the whole name, which matches no entry.
            var tmpExtension = tmpFilename.ToLower().Split('.').Last();
            var tmpFileInfo = FileInfos.FirstOrDefault(inItem => inItem.Extension == tmpExtension);
            if (tmpFileInfo == null)
            {
                // An unknown extension gets a default GothicFileInfo, so callers never receive
                // null.
                tmpFileInfo = new GothicFileInfo();
            }

            return tmpFileInfo;
        }

        private static List<GothicFileInfo> FileInfos
        {
            get
            {
                // The table is built once, on first use, and cached in _fileInfos.
                if (_fileInfos == null)
                {
                    _fileInfos = new List<GothicFileInfo> {
                new GothicFileInfo { Extension = "wav", Type= GothicFileType.Audio},
                new GothicFileInfo { Extension = "d", Type = GothicFileType.Deadalus },
                new GothicFileInfo { Extension = "scr", Type = GothicFileType.Script }
                };
                }
                return _fileInfos;
            }
        }
    }
}
