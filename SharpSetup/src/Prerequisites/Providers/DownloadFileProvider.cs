/*
 * Retrieve provider that downloads a prerequisite file into a local cache and returns its path.
 * Locations come from location child elements or, if there are none, from the configuration's
 * suggested locations, and they are tried in order until one yields a file. Each download runs on
 * a WebClient in the background while the calling thread polls every 100 ms, pumps window messages
 * and reports progress. The event handlers talk to that loop only through the downloadInProgress,
 * exception and cancelling fields, and a cancel from the installer ends the loop with an
 * MsiException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using SharpSetup.Prerequisites.Base;
using SharpSetup.Base;
using System.Net;
using System.ComponentModel;

namespace SharpSetup.Prerequisites.Providers
{
    /// <summary>
    /// Manages file downloads
    /// </summary>
    [ProviderId("download")]
    public class DownloadFileProvider : IFileRetrieveProvider
    {
        PrerequisiteFile file;

        /// <summary>
        /// The logicalFilename attribute is optional and defaults to empty, while each location
        /// element must have a path attribute. Subscribing to Installer.Cancel lets a cancel raised
        /// elsewhere stop the polling loop in RetrieveFile.
        /// </summary>
        public DownloadFileProvider(PrerequisiteFile file, XmlNode providerNode)
        {
            var nm = new XmlNamespaceManager(providerNode.OwnerDocument.NameTable);
            nm.AddNamespace("prereq", "http://sharpsetup.eu/schemas/prerequisite/2011");
            if (providerNode.Attributes["logicalFilename"] != null)
                logicalFileName = providerNode.Attributes["logicalFilename"].Value;
            foreach (XmlNode locationNode in providerNode.SelectNodes("prereq:location", nm))
                locations.Add(locationNode.Attributes["path"].Value);
            
            this.file = file;
            cancelling = false;
            Installer.Cancel += new EventHandler<EventArgs>(Installer_Cancel);
        }

        /// <summary>
        /// Only raises the flag; the polling loop in RetrieveFile sees it within about 100 ms and
        /// aborts.
        /// </summary>
        void Installer_Cancel(object sender, EventArgs e)
        {
            cancelling = true;
        }

        List<string> locations = new List<string>();
        string logicalFileName = "";
        #region IFileRetrieveProvider Members

        public FileDescriptor Get()
        {
            // Suggested locations are consulted only when the XML gave none. A match needs
            // provider name "download", a logical filename equal to the file's name, and type
            // Retrieve. Matches are added to locations, so later calls reuse them.
            if (locations.Count == 0)
            {
                foreach (SuggestedFileLocation loc in file.Configuration.Context.SuggestedLocations)
                    if (loc.ProviderName == "download" &&
                            loc.LogicalFilename == file.Name && loc.ProviderType == ProviderType.Retrieve)
                        locations.Add(loc.Location);
            }

            // The first location that returns a path wins. If every location fails or the user
            // declines a retry, Get returns null.
            foreach (string location in locations)
            {
                string path = RetrieveFile(file.Name, location, "");
                if (!string.IsNullOrEmpty(path))
                {
                    return new FileDescriptor() { LocalPath = path, LogicalName = this.logicalFileName };
                }
            }

            return null;
        }

        #endregion

        /// <summary>
        /// Downloads file from remote location to local cached copy
        /// </summary>
        /// <param name="id">ID of file</param>
        /// <param name="url">Location of file</param>
        /// <param name="hash">Checksum of a file</param>
        /// <returns>Path to cached local copy</returns>
        string RetrieveFile(string id, string url, string hash)
        {
            // Outside Install mode the cache is LocalApplicationData\SharpSetup\PrerequisiteCache.
            // In Install mode it is "<configuration name>.tmpdir" under the current directory, so
            // a configuration named App stores files in App.tmpdir\<id>.
            string destination = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            destination = Path.Combine(destination, "SharpSetup");
            destination = Path.Combine(destination, "PrerequisiteCache");
            if (file.Configuration.RunMode == PrerequisiteRunMode.Install)
                destination = Path.Combine(Environment.CurrentDirectory, file.Configuration.Name+ ".tmpdir");
            Directory.CreateDirectory(destination);
            destination = Path.Combine(destination, id);

            // An existing file with this name counts as already downloaded, and its content is not
            // checked. Downloads are written to ".part" and renamed only on success, so only
            // finished transfers get this name.
            if (File.Exists(destination))
                return destination;

            Console.Error.Write("Downloading file " + id + "...");
            currentFileId = id;
            PrerequisiteManager.Instance.ReportProgress(this, currentFileId, 0);
            PrerequisiteManager.Instance.ReportProgress(this, currentFileId, string.Format(
                Properties.Resources.DownloadFileProvider_DownloadingFile, currentFileId));

            while (true)
            {
                // A new WebClient is created on every attempt, including retries of the same URL.
                WebClient wc = new ExtendedWebClient();
                // The SHARPSETUP_HTTP_USERAGENT environment variable overrides the default agent,
                // which is "SharpSetup Installer/" followed by the major.minor file version.
                wc.Headers["User-Agent"] = Environment.GetEnvironmentVariable("SHARPSETUP_HTTP_USERAGENT") ??
                    ("SharpSetup Installer/" + InternalHelper.getFileVersion().ToString(2));

                wc.DownloadProgressChanged += new DownloadProgressChangedEventHandler(wc_DownloadProgressChanged);
                wc.DownloadFileCompleted += new AsyncCompletedEventHandler(wc_DownloadFileCompleted);
                // Writing to a ".part" name keeps an interrupted transfer from satisfying the
                // existence check above.
                wc.DownloadFileAsync(new Uri(url, UriKind.Absolute), destination + ".part");
                downloadInProgress = true;
                exception = null;
                // Application.DoEvents pumps pending window messages, which lets WebClient
                // callbacks and UI updates run while this thread waits. Passing -1 reports that
                // the amount done is not known.
                while (downloadInProgress && !cancelling)
                {
                    System.Threading.Thread.Sleep(100);
                    Application.DoEvents();
                    PrerequisiteManager.Instance.ReportProgress(this, currentFileId, -1);
                }

                if (cancelling)
                {
                    // The download is cancelled before throwing, so no transfer keeps running
                    // after the exception.
                    wc.CancelAsync();
                    throw new MsiException(1602);
                }

                if (exception != null)
                {
                    bool retryOption = false;
                    // A retry prompt is offered only for a WebException with no response, meaning
                    // no server reply was received. An error that came with a server reply, such
                    // as HTTP 404, skips the prompt, returns null and moves Get on to the next
                    // location.
                    if (exception is WebException)
                    {
                        var response = (exception as WebException).Response;
                        if (response == null)
                            retryOption = true;
                    }

                    string descr = string.Format("The following error occured while trying to download file from {0}:\n\"{1}\".\n" +
                        "Would you like to retry downloading from this location?", url, exception.Message);
                    MessageResult res = MessageResult.No;

                    // Build mode rethrows, so a failed download stops the build. Otherwise res
                    // stays No when no prompt was shown.
                    if (file.Configuration.RunMode == PrerequisiteRunMode.Build)
                        throw exception;
                    else if (retryOption)
                        res = Installer.ShowMessage(this, descr, "Download error",
                            MessageType.YesNoCancel, MessageIcon.Question);

                    // Yes retries the same URL and No gives up on this location. Cancel, or any
                    // other answer, aborts with an MsiException.
                    if (res == MessageResult.Yes)
                        continue;
                    else if (res ==  MessageResult.No)
                        return null;

                    throw new MsiException(1602);
                }
                else // all went well, let's close and move the file
                {
                    // The completed file takes the final name that the cache check looks for.
                    // Reporting 1000000 parts per million marks it as complete.
                    File.Move(destination + ".part", destination);
                    Console.WriteLine("done");
                    PrerequisiteManager.Instance.ReportProgress(this, currentFileId, 1000000);
                    return destination;
                }
            } // while(true)
        }

        /// <summary>
        /// Runs on success, failure or cancellation. e.Error is null on success, which the loop
        /// reads as success.
        /// </summary>
        void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            downloadInProgress = false;
            exception = e.Error;
        }

        bool downloadInProgress;
        Exception exception;
        bool cancelling;

        /// <summary>
        /// Scales progress to parts per million in long arithmetic, multiplying before dividing:
        /// 250 of 1000 bytes gives 250000. A total of zero or less, meaning the length is not
        /// known, reports -1.
        /// </summary>
        void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            if (e.TotalBytesToReceive > 0)
                PrerequisiteManager.Instance.ReportProgress(this, currentFileId, (int)(e.BytesReceived * 1000000 / e.TotalBytesToReceive));
            else
                PrerequisiteManager.Instance.ReportProgress(this, currentFileId, -1);
        }
        /// <summary>
        /// Shared between RetrieveFile and the progress handler so progress reports name the
        /// current file.
        /// </summary>
        string currentFileId;
    }
}
