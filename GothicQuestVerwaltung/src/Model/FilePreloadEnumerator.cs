/*
 * Enumerates the contents of a list of files in order while reading up to a fixed number of the
 * following files ahead on background tasks. The queue holds one pending read per upcoming file.
 * MoveNext takes the oldest read, waits for it, sets Current and tops the queue up again, so
 * results come back in file order. The object is its own enumerator, so one instance supports a
 * single pass at a time, with Reset to start over.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections;
using GothicQuestVerwaltung.Helper;
using System;
using System.Threading.Tasks;

namespace GothicQuestVerwaltung.Model
{
  public class FilePreloadEnumerator : IEnumerator<byte[]>, IEnumerable<byte[]>
  {
    #region Fields

    private List<string> _filePathList;

    private int _preloadCount;

    private int _currentPos = -1;

    private ConcurrentQueue<Task<byte[]>> _queue = new ConcurrentQueue<Task<byte[]>>();

    #endregion

    #region Constructors

    public FilePreloadEnumerator(List<string> inFilePathList, int inPreloadCount = 5)
    {
      _filePathList =  inFilePathList;
      _preloadCount =  inPreloadCount;
      FillQueue();
    }

    #endregion

    #region IEnumerator<byte[]> Implementation

    public byte[] Current { get; set; }

    object IEnumerator.Current => Current;

    private void FillQueue()
    {
      while (_queue.Count < _preloadCount)
      {
        // Index of the next file not yet queued: at position 2 with three reads queued (files 3, 4
        // and 5), 3 + 2 + 1 gives file 6.
        var tmpNext = _queue.Count + _currentPos + 1;
        if (_filePathList.Count <= tmpNext) break;
        _queue.Enqueue(Task.Run(() => PreloadFile(_filePathList[tmpNext])));
      }
    }

    private byte[] PreloadFile(string inPath)
    {
      return FileHelper.LoadBinaryFile(inPath);
    }

    public bool MoveNext()
    {
      // An empty queue means no file is left to return, so the enumeration ends here.
      if (!_queue.TryDequeue(out var tmpTask)) return false;
      tmpTask.Wait();
      _currentPos++;
      Current = tmpTask.Result;
      FillQueue();
      return true;
    }

    public void Reset()
    {
      Dispose();
      _currentPos = -1;
      FillQueue();
    }

    public void Dispose()
    {
      while (_queue.Count > 0)
      {
        _queue.TryDequeue(out var tmpResult);
        // A read still running can't be disposed; it ends on its own.
        if (tmpResult.IsCompleted)
          tmpResult.Dispose();
      }
    }

    public IEnumerator<byte[]> GetEnumerator()
    {
      return this;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this;
    }

    #endregion
  }
}
