/*
 * Backs up track calls to text files so that pending calls can be reloaded later, with one file
 * per batch id named TrackCalls<id>.txt under a trackCalls subfolder. All file work runs in order
 * on a private single-thread dispatcher. Init queues a reload of leftover files and then opens
 * file 0, Store queues a write, BeginBatch queues a switch to the next file, and EndBatch queues
 * deletion of a finished file. Reloaded calls are raised through OnTrackCallsLoaded on the
 * main-thread dispatcher. A static map keeps one instance per folder, and constructing another for
 * the same folder disposes the earlier one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using Wellezo.Core;
using Wellezo.Core.Util;
using Wellezo.Core.ZLogger;

namespace Wellezo.Dravalin.Services.Track
{
    public class FileTrackStorage : IBatchedTrackStorage
    {
        private readonly ThreadDispatcherBase mainThreadDispatcher;
        private readonly ITrackCallFactory trackCallFactory;

        /// <summary>
        /// The path argument is a parent folder. Files go under its trackCalls subfolder, and that
        /// combined path is the key in the static map, which Dispose removes.
        /// </summary>
        public FileTrackStorage(IThreadDispatcher mainThreadDispatcher, ITrackCallFactory trackCallFactory, string path, BatcherSettings batcherSettings)
        {
            this.mainThreadDispatcher = new ThreadDispatcherAdapter(mainThreadDispatcher);
            this.trackCallFactory = trackCallFactory;

            this.batcherSettings = batcherSettings;

            this.fileIODispatcher = new SingleThreadDispatcher(int.MaxValue);

            this.path = Path.Combine(path, trackCallsPath);

            FileTrackStorage existingStorage;
            if (instances.TryGetValue(this.path, out existingStorage))
            {
                existingStorage.Dispose();
            }

            instances.Add(this.path, this);
        }

        public event EventHandler<TrackCallEventArgs> OnTrackCallsLoaded;

        public bool IsDisposed { get { return this.disposed; } }

        /// <summary>
        /// Counts calls passed to Store whose write has not yet run. The count rises on the
        /// caller's thread and falls on the IO thread after each write attempt, whether it succeeds
        /// or fails, so Interlocked is used on both sides.
        /// </summary>
        public int QueuedCount
        {
            get { return this.queued; }
        }

        /// <summary>
        /// Loading is queued before file 0 is opened, and the dispatcher keeps that order. A
        /// leftover TrackCalls0.txt is therefore read and deleted before the new StreamWriter would
        /// overwrite it.
        /// </summary>
        public void Init()
        {
            this.initialized = true;
            this.fileIODispatcher.Invoke(LoadTracks);
            this.fileIODispatcher.Invoke(() => this.OpenStream(0));
        }

        public void Store(ITrackCall trackCall)
        {
            Interlocked.Increment(ref this.queued);
            this.fileIODispatcher.Invoke(() => WriteCall(trackCall));
        }

        /// <summary>
        /// Returns the id now being written and queues a switch to the next id. Ids wrap after
        /// MaxConcurrentBatches: with a limit of 3, currentBatchId 3 returns 3, becomes 4, exceeds
        /// 3 and resets to 0. Calls stored before this call stay in the returned batch's file, and
        /// later ones go to the new file.
        /// </summary>
        public int BeginBatch()
        {
            int batchId = this.currentBatchId;
            this.currentBatchId += 1;
            if (this.currentBatchId > this.batcherSettings.MaxConcurrentBatches)
            {
                this.currentBatchId = 0;
            }
            int newBatchId = this.currentBatchId;
            this.fileIODispatcher.Invoke(() => SwitchToNewBatch(newBatchId));
            return batchId;
        }

        /// <summary>
        /// The delete is queued behind every write stored before this call, so it removes the batch
        /// only after that batch's queued writes have run.
        /// </summary>
        public void EndBatch(int batchId)
        {
            this.fileIODispatcher.Invoke(() => this.DeleteBatch(batchId));
        }

        /// <summary>
        /// The disposed flag is set after cleanup, so later calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (!this.disposed)
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
                this.disposed = true;
            }
        }

        /// <summary>
        /// A failure while stopping the dispatcher or closing the stream is logged, and the
        /// instance is still removed from the static map.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.fileIODispatcher.Dispose();
                    this.fileIODispatcher.WaitToFinish();

                    if (this.currentStream != null)
                    {
                        this.currentStream.Close();
                        this.currentStream = null;
                    }
                }
                catch (Exception ex)
                {
                    Log<FileTrackStorage>.Error(ex, "Error while closing stream.");
                }

                instances.Remove(this.path);
            }
        }

        private void LoadTracks()
        {
            if (Directory.Exists(this.path))
            {
                int maxLinesPerFile = this.batcherSettings.MaxQueuedJobs;
                Queue<string> linesOfFile = new Queue<string>();

                var files = Directory.GetFiles(this.path);
                foreach (var file in files)
                {
                    // Contains is case-sensitive, so the lowercase trackCalls folder in the path
                    // does not match. Only file names beginning with TrackCalls pass.
                    if (!file.Contains(Path.DirectorySeparatorChar + "TrackCalls"))
                    {
                        continue;
                    }

                    linesOfFile.Clear();

                    int numberOfSuccessfulLoads = 0;
                    int lineNumber = 0;
                    try
                    {
                        using (StreamReader reader = new StreamReader(file))
                        {
                            int numberOfSkippedLines = 0;

                            string currentLine;
                            while ((currentLine = reader.ReadLine()) != null)
                            {
                                lineNumber++;

                                if (linesOfFile.Count >= maxLinesPerFile)
                                {
                                    linesOfFile.Dequeue();
                                    numberOfSkippedLines++;
                                }

                                linesOfFile.Enqueue(currentLine);
                            }

                            foreach (var line in linesOfFile)
                            {
                                try
                                {
                                    // Splitting at the last comma lets the serialized data contain
                                    // commas, since WriteCall puts the type after the final comma.
                                    // A line with no comma gives index -1, Substring throws, and
                                    // the inner catch logs and skips that line.
                                    int index = line.LastIndexOf(',');
                                    string json = line.Substring(0, index);
                                    string type = line.Substring(index + 1);
                                    ITrackCall trackCall = this.trackCallFactory.FromString(json, type);
                                    numberOfSuccessfulLoads++;
                                    // The handler check runs on the main thread when the queued
                                    // action executes, not when the line is parsed.
                                    this.mainThreadDispatcher.Invoke(() =>
                                        {
                                            if (this.OnTrackCallsLoaded != null)
                                            {
                                                this.OnTrackCallsLoaded(this, new TrackCallEventArgs(trackCall));
                                            }
                                        });
                                }
                                catch (Exception ex)
                                {
                                    Log<FileTrackStorage>.Error(ex, "Error while deserializing track call from line: {0} in file {1} -- skipping line.", line, file);
                                }
                            }
                        }

                        File.Delete(file);
                    }
                    catch (Exception ex)
                    {
                        Log<FileTrackStorage>.Error(ex, "Error while loading track calls from file: {0} -- skipping remainder of file after line #{1}", file, lineNumber);
                    }
                }
            }
        }

        private void DeleteBatch(int batchId)
        {
            try
            {
                // The file name is built the same way as in OpenStream, and a missing file is not
                // treated as an error.
                string filePath = Path.Combine(this.path, "TrackCalls" + batchId + ".txt");
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch (Exception ex)
            {
                Log<FileTrackStorage>.Error(ex, "Could not delete batchId {0}", batchId);
            }
        }

        /// <summary>
        /// A failure to close the old stream is logged, and the new batch file is still opened.
        /// </summary>
        private void SwitchToNewBatch(int newBatchId)
        {
            try
            {
                if (this.currentStream != null)
                {
                    this.currentStream.Close();
                    this.currentStream = null;
                }
            }
            catch (Exception ex)
            {
                Log<FileTrackStorage>.Error(ex, "Error closing current stream while switching to new batch: {0}", newBatchId);
            }

            this.OpenStream(newBatchId);
        }

        /// <summary>
        /// StreamWriter(string) creates the file or overwrites an existing one. AutoFlush pushes
        /// each written call to disk at once. Success re-enables writes, and failure disables them
        /// until the next successful open.
        /// </summary>
        private void OpenStream(int batchId)
        {
            try
            {
                Directory.CreateDirectory(this.path);
                string filePath = Path.Combine(this.path, "TrackCalls" + batchId + ".txt");
                this.currentStream = new StreamWriter(filePath);
                this.currentStream.AutoFlush = true;
                this.disableCallsForBatch = false;
            }
            catch (Exception ex)
            {
                this.disableCallsForBatch = true;
                Log<FileTrackStorage>.Error(ex, "Error while opening stream for new batch: {0}", batchId);
            }
        }

        /// <summary>
        /// Writes one line in the form data,type, which LoadTracks parses. After any failure,
        /// disableCallsForBatch drops further calls until the next batch opens. The error is logged
        /// through the main-thread dispatcher. Because the exception is caught, the queued count is
        /// always decremented.
        /// </summary>
        private void WriteCall(ITrackCall trackCall)
        {
            try
            {
                if (!this.disableCallsForBatch)
                {
                    this.currentStream.Write(trackCall.SerializeData());
                    this.currentStream.Write(',');
                    this.currentStream.WriteLine(trackCall.TrackType);
                }
            }
            catch (Exception e)
            {
                this.disableCallsForBatch = true;
                this.mainThreadDispatcher.Invoke(
                    () =>
                    Log<FileTrackStorage>.Error(e, "Could not write track stat to a file for backup, disabling future writes for the remainder of the batch."));
            }

            Interlocked.Decrement(ref this.queued);
        }

        private const string trackCallsPath = "trackCalls";
        /// <summary>
        /// Maps each full folder path to its live instance, so that two storages never write into
        /// the same folder.
        /// </summary>
        private static readonly Dictionary<string, FileTrackStorage> instances = new Dictionary<string, FileTrackStorage>(0);

        private readonly SingleThreadDispatcher fileIODispatcher;
        private readonly BatcherSettings batcherSettings;

        private readonly string path;

        private StreamWriter currentStream;
        /// <summary>
        /// Changed only by work running on the IO dispatcher, in OpenStream and WriteCall.
        /// </summary>
        private bool disableCallsForBatch;

        private int queued;

        private bool disposed;
        /// <summary>
        /// Read and advanced only by BeginBatch on the caller's thread. The IO thread receives the
        /// new id as a captured value.
        /// </summary>
        private int currentBatchId = 0;

        private bool initialized;
    }
}
