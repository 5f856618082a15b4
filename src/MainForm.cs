/*
 * Validates the form's input, builds output names, starts external download processes for list
 * rows, downloads two numbered file series over HTTP and merges them, then renames and splits
 * finished files into fixed-length segments. PrepareSource and PrepareOutputName fill the
 * sourceUrl and outputName fields, which StartBatchProcess and ExtractTitle read afterwards. Each
 * list row carries its own data in sub-items: column 1 is the file name, 3 the duration, 4 the
 * status, 5 a new name and 8 the directory. Colors, segment settings and directories come from
 * configStore, and a missing segment directory or split flag gets a value written back to it.
 */
using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using FFmpeg.AutoGen;

internal sealed partial class MainForm : Form
{
    /// <summary>
    /// Starts the program at toolPath with the given arguments for one list row and shows the
    /// result on that row. A new ItemProcessContext per call holds the row, the mode, the process
    /// and the finish colors, so its handlers can update the row after this method returns. The
    /// start and error colors are only used here. All six colors come from one configuration
    /// section, and a value ColorTranslator cannot parse throws before the try block, leaving the
    /// row unchanged.
    /// </summary>
    private void RunItemDownload(ListViewItem item, string arguments, int mode)
    {
        var context = new ItemProcessContext();
        context.Owner = this;
        context.Item = item;
        context.mode = mode;
        Color startBack=ColorTranslator.FromHtml(configStore.Read(ResourceStrings.LookupString (-139091393), ResourceStrings.LookupString (-139093057)));
        Color errorBack=ColorTranslator.FromHtml(configStore.Read(ResourceStrings.LookupString (-139091393), ResourceStrings.LookupString (-139091377)));
        context.doneBack=ColorTranslator.FromHtml(configStore.Read(ResourceStrings.LookupString (-139091393), ResourceStrings.LookupString (-139091116)));
        Color startFore=ColorTranslator.FromHtml(configStore.Read(ResourceStrings.LookupString (-139091393), ResourceStrings.LookupString (-139091096)));
        Color errorFore=ColorTranslator.FromHtml(configStore.Read(ResourceStrings.LookupString (-139091393), ResourceStrings.LookupString (-139091074)));
        context.doneFore=ColorTranslator.FromHtml(configStore.Read(ResourceStrings.LookupString (-139091393), ResourceStrings.LookupString (-139091049)));
        // Input, output and error are redirected with the shell turned off, which Process requires
        // before the asynchronous line reads below can be used.
        context.Process = new Process
        {
            StartInfo = new ProcessStartInfo
            {
                FileName = toolPath,
                CreateNoWindow = true,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                Arguments = arguments,
                UseShellExecute = false
            }
        };
        // The error-stream handler is attached only while the error-logging menu item is checked,
        // which OnFormLoad turns on after a valid session. The output handler is always attached.
        if (logErrorsMenuItem.Checked)
            context.Process.ErrorDataReceived += context.OnSizeOutput;
        context.Process.OutputDataReceived += context.OnProgressOutput;

        try
        {
            // This is set before Start so that the process can raise its Exited event.
            context.Process.EnableRaisingEvents=true;
            context.Process.Start ();
            // Asynchronous reading can begin only after Start. Lines then arrive on pool threads
            // through the handlers attached above.
            context.Process.BeginOutputReadLine ();
            context.Process.BeginErrorReadLine ();
            // The row's Tag keeps the process id, which links the list entry to its running
            // process.
            context.Item.Tag=context.Process.Id;
            context.Item.SubItems [4].Text=ResourceStrings.LookupString (-139092192);
            context.Item.BackColor=startBack;
            context.Item.ForeColor=startFore;
        }

        catch (Exception ex)
        {
            // If the process fails to start, the status column shows a looked-up prefix and the
            // exception message, and the row gets the error colors. A dialog appears only if the
            // messages option is checked, and the exception is logged, not rethrown.
            context.Item.SubItems [4].Text=ResourceStrings.LookupString (-139092451)+ex.Message;
            context.Item.BackColor=errorBack;
            context.Item.ForeColor=errorFore;
            if (showMessagesMenuItem.Checked)
            {
                MessageBox.Show (context.Item.SubItems [1].Text+ResourceStrings.LookupString (-139087255), ResourceStrings.LookupString (-139090708), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }

            Diagnostics.Log.Error (ResourceStrings.LookupString (-139087194)+ex);
        }
    }

    /// <summary>
    /// Starts the program at downloaderPath for one row, writing to a file named from the output
    /// directory box, outputName and the chosen extension. Because it reads the sourceUrl and
    /// outputName fields, PrepareSource and PrepareOutputName must run first for the current input.
    /// All six row colors are stored on an ItemStyleContext. A child ItemContext points to it as
    /// Parent and receives the process's error-stream lines.
    /// </summary>
    private void StartBatchProcess(ListViewItem item, int mode)
    {
        var context = new ItemStyleContext();
        context.Owner = this;
        context.Item = item;
        context.mode = mode;
        context.startBack=ColorTranslator.FromHtml(configStore.Read(ResourceStrings.LookupString (-139091393), ResourceStrings.LookupString (-139093057)));
        context.errorBack=ColorTranslator.FromHtml(configStore.Read(ResourceStrings.LookupString (-139091393), ResourceStrings.LookupString (-139091377)));
        context.doneBack=ColorTranslator.FromHtml(configStore.Read(ResourceStrings.LookupString (-139091393), ResourceStrings.LookupString (-139091116)));
        context.startFore=ColorTranslator.FromHtml(configStore.Read(ResourceStrings.LookupString (-139091393), ResourceStrings.LookupString (-139091096)));
        context.errorFore=ColorTranslator.FromHtml(configStore.Read(ResourceStrings.LookupString (-139091393), ResourceStrings.LookupString (-139091074)));
        context.doneFore=ColorTranslator.FromHtml(configStore.Read(ResourceStrings.LookupString (-139091393), ResourceStrings.LookupString (-139091049)));
        string source;
        // extraArgs starts as one looked-up value and is swapped for another when the source
        // starts with, or contains, certain looked-up strings.
        string extraArgs=ResourceStrings.LookupString (-139091750);
        source=sourceUrl;
        // The path joins the directory box, the string placed between directory and file name,
        // outputName, the string placed before every extension, and the extension box text.
        string outputPath=OutputDirectoryBox.Text+ResourceStrings.LookupString (-139090392)+outputName+ResourceStrings.LookupString (-139098983)+extensionComboBox.Text;
        if( source.StartsWith( ResourceStrings.LookupString (-139091473) )|| source.Contains( ResourceStrings.LookupString (-139091462)))
        {
            extraArgs=ResourceStrings.LookupString (-139087171);
        }

        try
        {
            var outputContext=new ItemContext();
            outputContext.Parent=context;
            // Source, extra arguments and output path are joined with no added spaces or quotes,
            // so any separation between them has to come from the looked-up strings.
            outputContext.Process=new Process
            {
                StartInfo=new ProcessStartInfo
                {
                    FileName=downloaderPath,
                    CreateNoWindow=true,
                    RedirectStandardInput=true,
                    RedirectStandardOutput=true,
                    RedirectStandardError=true,
                    Arguments=ResourceStrings.LookupString (-139087147) +source+extraArgs+outputPath,
                    UseShellExecute=false
                }

            }

            ;
            // Only the error stream has a handler. Standard output is also read asynchronously,
            // but nothing here subscribes to its lines.
            outputContext.Process.ErrorDataReceived += outputContext.OnProcessOutput;
            outputContext.Process.Start();
            outputContext.Process.BeginErrorReadLine();
            outputContext.Process.BeginOutputReadLine();
        }

        catch (Exception ex)
        {
            // A start failure is logged and shown in a dialog. The row's status and colors are not
            // changed on this path.
            Diagnostics.Log.Error(ex.Message);
            MessageBox.Show(ResourceStrings.LookupString(-139087115) + ex.Message);
        }

    }

    /// <summary>
    /// After a download, optionally renames the row's file to the name in column 5. When the split
    /// flag is 0 it also cuts the file into fixed-length pieces with SegmentSplitter, in a segment
    /// directory. Mode 2 skips all of this, and so does a file that does not exist. Any exception
    /// not caught by an inner handler is logged by the outer handler and ends the method. This
    /// includes a non-numeric configuration value or duration field.
    /// </summary>
    private void SplitDownloadedFile(ListViewItem item, Process process, int mode)
    {
        if(mode==2)
        {
            return;
        }

        string targetPath;
        string sourcePath=item.SubItems [8].Text+ResourceStrings.LookupString (-139090392)+ item.SubItems [1].Text.Trim();
        try
        {
            if(File.Exists (sourcePath))
            {
                int segmentLength;
                int segmentCount;
                // Column 3 has a looked-up string removed, is cut at the first ']' and is split on
                // ':'. For example, 01:02:03 gives the fields 01, 02 and 03.
                string[] durationParts=item.SubItems [3].Text.Replace(ResourceStrings.LookupString (-139087068), string.Empty).Split(new char[]
                {
                    ']'
                })[0].Split(new char[]
                {
                    ':'
                });
                string segmentPrefix;
                int splitFlag;
                string extension;
                int firstIndex;
                int secondIndex;
                int thirdIndex;
                int fourthIndex;
                int totalSeconds=0;
                string segmentDir;
                string baseName;
                int startSecond;
                string existingPath;
                string fileName;
                // Split always returns at least one element. When the first field lacks a certain
                // looked-up string, three fields are read: 1*3600 + 2*60 + 3 = 3723 seconds. Fewer
                // than three fields throws to the outer handler. When the parse is skipped,
                // totalSeconds stays 0 and no segments are made.
                if(durationParts.Length !=0 &&!durationParts [0].Contains (ResourceStrings.LookupString (-139086684)))
                {
                    int hours=int.Parse (durationParts [0]) *3600;
                    int minutes=int.Parse (durationParts [1]) *60;
                    int seconds=int.Parse (durationParts [2]);
                    totalSeconds=hours+minutes+seconds;
                }

                // A configured length of 0 is raised to 1 so the division below cannot be by zero.
                segmentLength=int.Parse (configStore.Read (ResourceStrings.LookupString (-139092002), ResourceStrings.LookupString (-139091990)));
                if (segmentLength==0)
                {
                    segmentLength=1;
                }

                // The count is rounded up: integer division, plus one when the exact quotient is
                // larger. For example, 3723/600 gives 6 and the exact value is 6.205, so there are
                // 7 segments, starting at 0, 600, and so on up to 3600.
                segmentCount=totalSeconds/segmentLength;
                double exactCount=totalSeconds/(double)segmentLength;
                segmentDir=configStore.Read (ResourceStrings.LookupString (-139092002), ResourceStrings.LookupString (-139088777));
                // With no segment directory configured, one is created under the current working
                // directory and its full path is saved, so later calls reuse it.
                if(string.IsNullOrEmpty (segmentDir))
                {
                    DirectoryInfo createdDir=Directory.CreateDirectory(Directory.GetCurrentDirectory()+ResourceStrings.LookupString (-139087060));
                    configStore.Write (ResourceStrings.LookupString (-139092002), ResourceStrings.LookupString (-139088777), createdDir.FullName);
                    segmentDir=createdDir.FullName;
                }

                // An empty split flag is first set to a looked-up default. The flag is then
                // parsed, and every splitting loop below runs only when it equals 0.
                if(String.IsNullOrEmpty (configStore.Read (ResourceStrings.LookupString (-139092002), ResourceStrings.LookupString (-139090991))))
                {
                    configStore.Write(ResourceStrings.LookupString (-139092002), ResourceStrings.LookupString (-139090991), ResourceStrings.LookupString (-139097519));
                }

                splitFlag=int.Parse (configStore.Read (ResourceStrings.LookupString (-139092002), ResourceStrings.LookupString (-139090991)));
                // extension starts at the last occurrence of the string placed before extensions
                // in sourcePath. baseName is column 1 cut at its last occurrence. If column 1 does
                // not contain it, LastIndexOf gives -1 and Substring throws to the outer handler.
                extension=sourcePath.Substring (sourcePath.LastIndexOf (ResourceStrings.LookupString (-139098983)));
                fileName=item.SubItems [1].Text;
                baseName=item.SubItems [1].Text.Substring (0,fileName.LastIndexOf (ResourceStrings.LookupString (-139098983)));
                segmentPrefix =segmentDir+ResourceStrings.LookupString (-139090392)+baseName;
                if (exactCount>segmentCount)
                {
                    segmentCount++;
                }

                // A non-empty column 5 is a new name for the file in the same column 8 directory.
                if (!string.IsNullOrEmpty (item.SubItems [5].Text))
                {
                    targetPath=item.SubItems [8].Text+ResourceStrings.LookupString (-139090392)+item.SubItems [5].Text;
                    // With the timestamp option the name becomes new name, the string placed
                    // before time stamps, DateTime.Now in the looked-up format, and the original
                    // extension. Without it the name is the new name plus the extension.
                    if(timestampMenuItem.Checked)
                    {
                        targetPath=targetPath+ResourceStrings.LookupString (-139089904)+DateTime.Now.ToString(ResourceStrings.LookupString (-139089896))+sourcePath.Substring(sourcePath.LastIndexOf(ResourceStrings.LookupString(-139098983)));
                    }

                    else
                    {
                        targetPath=item.SubItems [8].Text+ResourceStrings.LookupString (-139090392)+item.SubItems [5].Text+sourcePath.Substring (sourcePath.LastIndexOf (ResourceStrings.LookupString (-139098983)));
                    }

                    // If the target exists, its extension is removed and a time stamp plus the
                    // extension is added. The result is not checked again, so with the timestamp
                    // option a second stamp follows the first.
                    if(File.Exists (targetPath))
                    {
                        targetPath=targetPath.Substring (0, targetPath.LastIndexOf (ResourceStrings.LookupString (-139098983)));
                        targetPath=targetPath+ResourceStrings.LookupString (-139089904)+DateTime.Now.ToString (ResourceStrings.LookupString (-139089896))+sourcePath.Substring (sourcePath.LastIndexOf (ResourceStrings.LookupString (-139098983)));
                    }

                    // Segments take their names from the new name, so segmentPrefix is rebuilt
                    // from column 5.
                    baseName=item.SubItems [5].Text;
                    segmentPrefix=segmentDir+ResourceStrings.LookupString (-139090392)+baseName;
                    // With no process, the file is moved, optionally split, and the method
                    // returns. The inner catch logs move and split errors, and a failed move skips
                    // the splitting.
                    if (process ==null)
                    {
                        try
                        {
                            File.Move (sourcePath, targetPath);
                            Diagnostics.Log.Info (ResourceStrings.LookupString (-139087041)+sourcePath+ResourceStrings.LookupString (-139087014)+targetPath);
                            if (splitFlag==0)
                            {
                                Diagnostics.Log.Info (ResourceStrings.LookupString (-139086995));
                                // Segment i starts at i*segmentLength seconds, passed as a string,
                                // and is written to segmentPrefix, the time-stamp string, i and
                                // the extension. With a length of 600, segment 2 starts at 1200.
                                for (firstIndex=0; firstIndex<segmentCount; firstIndex++)
                                {
                                    startSecond=firstIndex*segmentLength;
                                    SegmentSplitter.SplitSegment (startSecond.ToString(), targetPath, segmentPrefix+ResourceStrings.LookupString (-139089904)+firstIndex.ToString ()+ extension);
                                }

                            }
                        }

                        catch (Exception moveError)
                        {
                            Diagnostics.Log.Error (ResourceStrings.LookupString (-139086962)+moveError.Message);
                        }

                        return;
                    }

                    // A process that has already exited gets the same move-and-split sequence.
                    if (process.HasExited)
                    {
                        try
                        {
                            File.Move (sourcePath, targetPath);
                            Diagnostics.Log.Info (ResourceStrings.LookupString (-139087041)+sourcePath+ResourceStrings.LookupString (-139087014)+targetPath);
                            if (splitFlag==0)
                            {
                                Diagnostics.Log.Info (ResourceStrings.LookupString (-139086995));
                                for (secondIndex=0; secondIndex<segmentCount; secondIndex++)
                                {
                                    startSecond=secondIndex*segmentLength;
                                    SegmentSplitter.SplitSegment (startSecond.ToString(), targetPath, segmentPrefix+ResourceStrings.LookupString (-139089904)+secondIndex.ToString ()+ extension);
                                }

                            }
                        }

                        catch (Exception moveError)
                        {
                            Diagnostics.Log.Error (ResourceStrings.LookupString (-139086962)+moveError.Message);
                        }

                    }

                    else
                    {
                        // A running process is given up to 5000 ms through
                        // ProcessHelper.WaitForExit. Only a false result leads to Kill, and a
                        // failed Kill is logged without stopping the move.
                        Diagnostics.Log.Info(item.SubItems [1].Text+ResourceStrings.LookupString (-139086943)+ item.SubItems [5].Text);
                        if (ProcessHelper.WaitForExit (process, 5000)==false)
                        {
                            try
                            {
                                process.Kill ();
                            }

                            catch (Exception killError)
                            {
                                Diagnostics.Log.Error (ResourceStrings.LookupString (-139086894)+killError.Message);
                            }

                        }

                        try
                        {
                            File.Move(sourcePath, targetPath);
                            Diagnostics.Log.Info (ResourceStrings.LookupString (-139086869)+sourcePath+ResourceStrings.LookupString (-139087014)+targetPath);
                            if (splitFlag==0)
                            {
                                for (thirdIndex=0; thirdIndex<segmentCount; thirdIndex++)
                                {
                                    startSecond=thirdIndex*segmentLength;
                                    SegmentSplitter.SplitSegment (startSecond.ToString(), targetPath, segmentPrefix+ResourceStrings.LookupString (-139089904)+thirdIndex.ToString ()+ extension);
                                }

                            }

                        }

                        catch (Exception moveError)
                        {
                            Diagnostics.Log.Error (ResourceStrings.LookupString (-139087870)+moveError.Message);
                        }

                    }

                    // Returning here keeps the in-place split below from also running on a renamed
                    // file.
                    return;
                }

                // With no new name and splitting on, the file is split where it is. If it
                // disappeared after the earlier check, a dialog reports it and nothing is split.
                if(splitFlag==0)
                {
                    existingPath=item.SubItems [8].Text+ResourceStrings.LookupString (-139090392)+item.SubItems [1].Text.Trim();
                    if(!File.Exists(existingPath))
                    {
                        MessageBox.Show(ResourceStrings.LookupString (-139087847)+existingPath+ResourceStrings.LookupString (-139087828));
                        return;
                    }

                    for (fourthIndex=0; fourthIndex<segmentCount; fourthIndex++)
                    {
                        startSecond=fourthIndex*segmentLength;
                        SegmentSplitter.SplitSegment (startSecond.ToString(), existingPath, segmentPrefix+ResourceStrings.LookupString (-139089904)+fourthIndex.ToString ()+ extension);
                    }

                }

            }	
        }

        catch (Exception ex)
        {
            Diagnostics.Log.Error (ResourceStrings.LookupString (-139092853)+ex.Message);
        }

    }

    /// <summary>
    /// Shows a dialog with the sender and the event arguments turned into text, placed between
    /// looked-up strings.
    /// </summary>
    private void ShowEventMessage(object sender, EventArgs e)
    {
        MessageBox.Show (ResourceStrings.LookupString (-139087771) + sender + ResourceStrings.LookupString (-139090420) + e.ToString ());
    }

    /// <summary>
    /// Downloads two numbered file series from the location in the source box into a folder under
    /// the output directory; the code names these series video and audio. It then merges each
    /// series with MergeSegments. The calling thread is blocked for the whole run, sleeps included.
    /// The method returns true only when the first merge reports success. Any exception is printed
    /// to the console and gives false.
    /// </summary>
    private bool DownloadSegments()
    {
        string targetDir;
        string folderName;
        string baseUrl;
        string source;
        string lastPart;
        string startToken;
        bool result;
        int delay;
        int index;

        try
        {
            int firstIndex=0;
            using WebClient client=new WebClient();
            string videoInit;
            string audioInit;
            string videoInitUrl;
            string audioInitUrl;
            int startIndex;
            string videoSegment;
            string audioSegment;
            string videoUrl;
            string audioUrl;
            string videoList;
            string audioList;
            source=sourceTextBox.Text;
            // Let X be the string the source is split on, and let the source be base X folder X
            // last. The first LastIndexOf gives base X folder, and the second, applied to the
            // source, gives base. folderName is the text after base plus one character, cut at its
            // last X, which leaves folder. lastPart is the text after the final X.
            baseUrl=source.Substring (0, source.LastIndexOf(ResourceStrings.LookupString (-139087756 )));
            baseUrl=source.Substring (0, baseUrl.LastIndexOf (ResourceStrings.LookupString (-139087756)));
            folderName=source.Substring (baseUrl.Length+1);
            folderName=folderName.Substring (0,folderName.LastIndexOf(ResourceStrings.LookupString (-139087756)));
            lastPart=source.Substring (source.LastIndexOf(ResourceStrings.LookupString (-139087756))+1);
            // startToken keeps a looked-up default unless lastPart contains either series name. In
            // that case it becomes the five characters after the first occurrence of another
            // looked-up string. It is converted to int only when it differs from the default, and
            // non-numeric text throws, so the method returns false.
            startToken=ResourceStrings.LookupString (-139098025);
            if(lastPart.Contains(ResourceStrings.LookupString (-139087748))||lastPart.Contains(ResourceStrings.LookupString (-139087733)))
            {
                startToken=lastPart.Substring (lastPart.IndexOf(ResourceStrings.LookupString (-139097426))+1, 5);
            }

            targetDir=OutputDirectoryBox.Text+ResourceStrings.LookupString (-139090392)+folderName;
            if(!Directory.Exists(targetDir))
            {
                Directory.CreateDirectory(targetDir);
            }

            // Index 0 of each series uses a different looked-up suffix than the numbered files,
            // padded to five digits, so 0 becomes 00000. Both are downloaded first, and a failure
            // here goes to the outer catch.
            videoInit=ResourceStrings.LookupString (-139087748)+firstIndex.ToString().PadLeft(5, '0')+ResourceStrings.LookupString (-139087720 );
            audioInit=ResourceStrings.LookupString (-139087733)+firstIndex.ToString().PadLeft(5, '0')+ResourceStrings.LookupString (-139087720);
            videoInitUrl=baseUrl+ResourceStrings.LookupString (-139087756 )+folderName+ResourceStrings.LookupString (-139087756 )+videoInit;
            audioInitUrl=baseUrl+ResourceStrings.LookupString (-139087756)+folderName+ResourceStrings.LookupString (-139087756)+audioInit;
            client.DownloadFile(videoInitUrl, targetDir+ResourceStrings.LookupString (-139090392)+videoInit);
            client.DownloadFile(audioInitUrl, targetDir+ResourceStrings.LookupString (-139090392)+audioInit);
            // delay serves as both the sleep in milliseconds before each pair and the retry state:
            // 1 means normal, and 5000 means one failure has just happened.
            delay=1;
            Console.WriteLine(videoInitUrl+ResourceStrings.LookupString (-139087703)+audioInitUrl);
            startIndex=1;
            if (startToken != ResourceStrings.LookupString (-139098025))
            {
                startIndex=Convert.ToInt32 (startToken);
            }

            // Indexes run from startIndex to 99998 and are padded to five digits, so 42 becomes
            // 00042.
            for (index=startIndex; index<99999; index++)
            {
                videoSegment=ResourceStrings.LookupString (-139087748)+index.ToString ().PadLeft (5, '0')+ResourceStrings.LookupString (-139087695);
                audioSegment=ResourceStrings.LookupString (-139087733)+index.ToString().PadLeft(5, '0')+ResourceStrings.LookupString (-139087695);
                videoUrl=baseUrl+ResourceStrings.LookupString (-139087756)+folderName+ResourceStrings.LookupString (-139087756)+videoSegment;
                audioUrl=baseUrl+ResourceStrings.LookupString (-139087756)+folderName+ResourceStrings.LookupString (-139087756)+audioSegment;
                Console.WriteLine(videoUrl+ResourceStrings.LookupString (-139087703)+audioUrl);
                try
                {
                    // The first series is fetched and then the second. If only the second fails,
                    // the retry downloads both again.
                    Thread.Sleep (delay);
                    client.DownloadFile (videoUrl, targetDir+ResourceStrings.LookupString (-139090392)+videoSegment);
                    client.DownloadFile (audioUrl, targetDir+ResourceStrings.LookupString (-139090392)+audioSegment);
                    delay=1;
                }

                catch (WebException webError)
                {
                    // On the first WebException, delay becomes 5000, the thread sleeps 5000 ms,
                    // and index-- cancels the loop's increment. The same index is then retried
                    // after another 5000 ms sleep at the top. A second failure in a row, or
                    // cancelFlag equal to 1, ends the loop, and a success resets delay to 1. The
                    // download therefore stops at the first index that fails twice.
                    if (delay==5000||cancelFlag==1)
                    {
                        break;
                    }

                    Console.WriteLine(webError.Message);
                    delay=5000;
                    Thread.Sleep(delay);
                    index--;
                    continue;
                }

                // A cancelFlag of 1 stops the loop after the current pair is saved.
                if (cancelFlag ==1)
                {
                    Console.WriteLine(ResourceStrings.LookupString (-139087678));
                    break;
                }

            }

            // Each list argument joins targetDir twice with looked-up strings. MergeSegments picks
            // its output file by which looked-up marker the argument contains.
            videoList=targetDir+ResourceStrings.LookupString (-139087663 )+targetDir+ResourceStrings.LookupString (-139087631);
            audioList=targetDir+ResourceStrings.LookupString (-139087604 )+targetDir+ResourceStrings.LookupString (-139087574);
            // The second series is merged only after the first merge returns true. Its own result
            // is ignored, and true is returned.
            if (MergeSegments(targetDir,videoList))
            {
                Console.WriteLine(ResourceStrings.LookupString (-139087549));
                MergeSegments (targetDir, audioList);
                return true;
            }

            result = false;
        }

        catch (Exception ex)
        {
            Console.WriteLine (ex);
            result=false;
        }

        return result;
    }

    /// <summary>
    /// Runs a looked-up program with arguments built from listFile and an output path. The output
    /// path depends on which of two looked-up markers listFile contains, and stays empty when
    /// neither matches. ReadToEnd on standard output blocks until the program closes it, so the
    /// call waits for the tool. The method returns true whenever starting and reading succeed,
    /// whatever the exit code. It returns false only on an exception, which is printed to the
    /// console.
    /// </summary>
    private bool MergeSegments(string directory, string listFile)
    {
        bool result;
        try
        {
            string outputFile=string.Empty;
            if (listFile.Contains (ResourceStrings.LookupString (-139087518)))
            {
                outputFile=directory+ResourceStrings.LookupString (-139087504);
            }

            else if(listFile.Contains (ResourceStrings.LookupString (-139087487)))
            {
                outputFile = directory + ResourceStrings.LookupString (-139087475);
            }

            using var process=new Process();
            var startInfo=new ProcessStartInfo();
            startInfo.RedirectStandardInput=true;
            startInfo.RedirectStandardOutput=true;
            startInfo.CreateNoWindow=true;
            startInfo.UseShellExecute=false;
            startInfo.FileName=ResourceStrings.LookupString (-139092216);
            // The pieces are joined directly, so any spacing between list file, output path and
            // options comes from the looked-up strings.
            startInfo.Arguments=ResourceStrings.LookupString (-139087458)+listFile+ResourceStrings.LookupString (-139096729)+outputFile+ResourceStrings.LookupString (-139087440);
            process.StartInfo=startInfo;                
            process.Start();
            Console.WriteLine (startInfo.Arguments);
            Console.WriteLine(process.StandardOutput.ReadToEnd());
            result=true;
        }

        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
            result=false;
        }

        return result;
    }

    /// <summary>
    /// Checks stop at the first problem. Each rejection clears the clipboard, shows a warning and
    /// returns false. The output directory must exist, be longer than three characters and not
    /// contain a looked-up string. When none of the auto-name, keep-names and keep-timestamp
    /// options is checked, only the name box is tested: it must be non-blank and free of a
    /// looked-up string, and the source box is not examined. Otherwise the source box must be
    /// non-blank and free of another looked-up string.
    /// </summary>
    private bool ValidateInputs()
    {
        bool valid;
        if(!Directory.Exists(OutputDirectoryBox.Text))
        {
            Clipboard.Clear();
            MessageBox.Show(OutputDirectoryBox.Text+ResourceStrings.LookupString (-139087426), ResourceStrings.LookupString (-139087387), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            valid=false;
        }
        else
        {
            if(OutputDirectoryBox.Text.Length<=3||OutputDirectoryBox.Text.Contains(ResourceStrings.LookupString (-139096729)))
            {
                Clipboard.Clear();
                MessageBox.Show(OutputDirectoryBox.Text+ResourceStrings.LookupString (-139087364), ResourceStrings.LookupString (-139084223), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                valid=false;
            }
            else
            {
                if(autoNameMenuItem.Checked==false&&keepNamesMenuItem.Checked==false&&keepTimestampMenuItem.Checked==false)
                {
                    if(nameTextBox.Text.Trim().Equals(string.Empty) || nameTextBox.Text.Trim().Contains (ResourceStrings.LookupString (-139088436)))
                    {
                        Clipboard.Clear();
                        MessageBox.Show(ResourceStrings.LookupString (-139084206), ResourceStrings.LookupString (-139097598), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        valid=false;
                    }

                    else
                    {
                        valid=true;
                    }

                }

                else if(sourceTextBox.Text.Contains(ResourceStrings.LookupString (-139084167))||sourceTextBox.Text.Trim().Equals(string.Empty)||OutputDirectoryBox.Text.Trim().Equals(string.Empty))
                {
                    Clipboard.Clear();
                    MessageBox.Show(ResourceStrings.LookupString (-139084156), ResourceStrings.LookupString (-139084123), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    valid=false;
                }

                else
                {
                    valid=true;
                }

            }

        }

        return valid;
    }

    /// <summary>
    /// Copies the source box into sourceUrl and sets the mode box from its content. The index is 0
    /// when the source contains either of two looked-up strings and 1 otherwise, and index 0 also
    /// appends a looked-up suffix. sourceUrl is re-read from the box on every call, so the suffix
    /// is never added twice.
    /// </summary>
    private void PrepareSource()
    {
        sourceUrl=sourceTextBox.Text;
        // When the source contains a certain looked-up string, a warning is shown. Answering OK
        // returns with sourceUrl holding the raw box text and the mode box unchanged.
        if(sourceUrl.Contains(ResourceStrings.LookupString (-139084106)))
        {
            if (MessageBox.Show(ResourceStrings.LookupString (-139084089), ResourceStrings.LookupString (-139084018), MessageBoxButtons.OK, MessageBoxIcon.Exclamation) == DialogResult.OK)
            {
                return;
            }

        }

        if (sourceUrl.Contains(ResourceStrings.LookupString (-139084003)) ||sourceUrl.Contains (ResourceStrings.LookupString (-139083987)))
        {
            modeComboBox.SelectedIndex=0;
        }

        else
        {
            modeComboBox.SelectedIndex=1;
        }

        if (modeComboBox.SelectedIndex==0)
        {
            sourceUrl+=ResourceStrings.LookupString (-139083970);
        }

    }

    /// <summary>
    /// Builds the outputName field from the name box, with a looked-up string removed, following
    /// the naming options. It then makes sure the name clashes neither with a file in the target
    /// directory nor with an active list entry. A clash is resolved by appending the time-stamp
    /// string and the current time. The method returns false when the user declines or an exception
    /// occurs, which is logged and shown, and true otherwise.
    /// </summary>
    private bool PrepareOutputName(int mode)
    {
        string title;
        bool result=true;
        try
        {
            outputName=nameTextBox.Text.Replace(ResourceStrings.LookupString (-139088436), string.Empty);
            title=string.Empty;
            if(autoNameMenuItem.Checked)
            {
                // Auto naming takes the title from sourceUrl through ExtractTitle. A non-empty
                // title is appended, followed by the time when the timestamp option is on. An
                // empty title means the time is appended instead, so the name is never just the
                // box text.
                title=ExtractTitle (title);
                if(title !=string.Empty)
                {
                    if(timestampMenuItem.Checked)
                    {
                        outputName=outputName+title+ResourceStrings.LookupString (-139089904)+DateTime.Now.ToString(ResourceStrings.LookupString (-139089896));
                    }

                    else
                    {
                        outputName+=title;
                    }

                }

                else
                {
                    outputName=outputName+title+ResourceStrings.LookupString (-139089904)+DateTime.Now.ToString (ResourceStrings.LookupString (-139089896));
                }

            }

            else if(keepNamesMenuItem.Checked)
            {
                // With keep-names on, the time is always appended, with the separating string only
                // when the name is non-empty. An empty name becomes just the formatted time.
                if(!string.IsNullOrEmpty(outputName))
                {
                    outputName=outputName+ResourceStrings.LookupString (-139089904)+DateTime.Now.ToString (ResourceStrings.LookupString (-139089896));
                }

                else
                {
                    outputName=outputName+DateTime.Now.ToString (ResourceStrings.LookupString (-139089896));
                }

            }

            else if(keepTimestampMenuItem.Checked)
            {
                // With a typed name, append-name adds the separator and title when the title is
                // non-empty. Otherwise the timestamp option adds the time, and if neither applies
                // the name stays as typed.
                if(!string.IsNullOrEmpty (outputName))
                {
                    if(appendNameMenuItem.Checked)
                    {
                        title=ExtractTitle (title);
                        if(title !=string.Empty)
                        {
                            outputName=outputName+ResourceStrings.LookupString (-139089904)+title;
                        }

                    }

                    else if(timestampMenuItem.Checked)
                    {
                        outputName=outputName+ResourceStrings.LookupString (-139089904)+DateTime.Now.ToString (ResourceStrings.LookupString (-139089896));
                    }

                }

                else
                {
                    // With no typed name, the title is looked up in the database. Single quotes
                    // are doubled because the title goes inside the query text, between looked-up
                    // strings.
                    title=ExtractTitle (title);
                    ItemData record;
                    int count;
                    string safeTitle=title.Replace("'", "''");
                    string selectQuery=ResourceStrings.LookupString (-139083960)+safeTitle+ResourceStrings.LookupString (-139098890);
                    string countQuery=ResourceStrings.LookupString (-139083913)+safeTitle+ResourceStrings.LookupString (-139098890);
                    count=Convert.ToInt32( database.ExecuteScalarQuery (countQuery, Array.Empty<SQLiteParameter>()));
                    // With no stored match, the title is appended when append-name is on.
                    // Otherwise the formatted time is appended, and both remaining branches do the
                    // same.
                    if(count<=0)
                    {
                        if(appendNameMenuItem.Checked)
                        {
                            outputName+=title;
                        }

                        else if (timestampMenuItem.Checked)
                        {
                            outputName=outputName+DateTime.Now.ToString (ResourceStrings.LookupString (-139089896));
                        }

                        else
                        {
                            outputName=outputName+DateTime.Now.ToString(ResourceStrings.LookupString (-139089896));
                        }

                    }

                    else if(count>0)
                    {
                        // With a stored match, the record's GetPath() result replaces outputName.
                        // It is followed by separator and title, by separator and time, or by
                        // nothing.
                        record=database.QueryRecords (selectQuery);
                        if (appendNameMenuItem.Checked)
                        {
                            outputName=record.GetPath ()+ResourceStrings.LookupString (-139089904)+title;
                        }

                        else if (timestampMenuItem.Checked)
                        {
                            outputName=record.GetPath()+ResourceStrings.LookupString (-139089904)+DateTime.Now.ToString (ResourceStrings.LookupString (-139089896));
                        }

                        else
                        {
                            outputName=record.GetPath ();
                        }

                    }

                }
            }

            // IsFileNameUnique checks the directory for the given mode, and an error inside it
            // also returns false. If confirmation is on, No aborts. In every other case the time
            // is appended.
            if (IsFileNameUnique(outputName, mode) == false)
            {
                Clipboard.Clear();
                if (confirmOverwriteMenuItem.Checked)
                {
                    DialogResult answer=MessageBox.Show (ResourceStrings.LookupString (-139083859) + outputName + ResourceStrings.LookupString (-139083828), ResourceStrings.LookupString (-139088339), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (DialogResult.No == answer)
                    {
                        return false;
                    }

                    outputName=outputName+ResourceStrings.LookupString (-139089904)+DateTime.Now.ToString (ResourceStrings.LookupString (-139089896));
                    result=true;
                }

                else
                {
                    outputName=outputName+ResourceStrings.LookupString (-139089904)+DateTime.Now.ToString (ResourceStrings.LookupString (-139089896));
                    result=true;
                }
                
            }

            else
            {
                result=true;
            }
            
            // This second check scans the list for a row whose column 1 equals outputName plus the
            // extension and whose status contains, or equals, one of two looked-up values. Such a
            // row triggers a question: No aborts and Yes appends the time. The scan then continues
            // with the new name, and rows already passed are not rechecked.
            foreach (ListViewItem listItem in itemsListView.Items)
            {
                if(listItem.SubItems [1].Text==outputName+ResourceStrings.LookupString (-139098983)+ extensionComboBox.Text)
                {
                    if (listItem.SubItems [4].Text.Contains (ResourceStrings.LookupString (-139092192))||listItem.SubItems [4].Text==ResourceStrings.LookupString (-139091301))
                    {
                        Clipboard.Clear ();
                        var duplicateAnswer=MessageBox.Show (ResourceStrings.LookupString (-139083807)+outputName+ResourceStrings.LookupString (-139098983)+ extensionComboBox.Text+ResourceStrings.LookupString (-139083794), ResourceStrings.LookupString (-139088339), MessageBoxButtons.YesNo, MessageBoxIcon.Question );
                        if (DialogResult.No==duplicateAnswer)
                        {
                            return false;
                        }

                        outputName=outputName+ResourceStrings.LookupString (-139089904)+DateTime.Now.ToString (ResourceStrings.LookupString (-139089896));
                        result=true;
                    }

                }

            }

            return result;
        }

        catch (Exception ex)
        {
            Diagnostics.Log.Error (ex.Message);
            MessageBox.Show(ex.ToString ());
            return false;
        }
    }

    /// <summary>
    /// Returns a title taken from sourceUrl. If no rule applies it returns the value passed in, and
    /// on any exception it returns empty. The first rule needs the string DownloadSegments splits
    /// on and a marker string. It takes the text between the last splitter and the first marker,
    /// when at least one character lies between them. For example, a splitter at index 10 and a
    /// marker at 20 give characters 11 to 19.
    /// </summary>
    private string ExtractTitle(string title)
    {
        try
        {
            if(sourceUrl.Contains (ResourceStrings.LookupString (-139087756))&&sourceUrl.Contains(ResourceStrings.LookupString (-139084755)))
            {
                int separatorIndex=sourceUrl.LastIndexOf (ResourceStrings.LookupString (-139087756));
                int markerIndex=sourceUrl.IndexOf(ResourceStrings.LookupString (-139084755));
                if (markerIndex - 1 > separatorIndex)
                {
                    title=sourceUrl.Substring (separatorIndex + 1, markerIndex - separatorIndex - 1);
                    // The tail after the last time-stamp string is removed only when that string
                    // sits past index 5, so short titles stay whole. Then the text is cut at the
                    // last string placed before extensions.
                    if (title.Contains (ResourceStrings.LookupString (-139089904)))
                    {
                        int suffixIndex=title.LastIndexOf (ResourceStrings.LookupString (-139089904));
                        if (suffixIndex>5)
                        {
                            title=title.Substring (0, suffixIndex);
                        }

                    }

                    if (title.Contains (ResourceStrings.LookupString (-139098983)))
                    {
                        title = title.Substring (0, title.LastIndexOf (ResourceStrings.LookupString (-139098983)));
                    }

                }

            }

            else if(sourceUrl.Contains(ResourceStrings.LookupString (-139098983))&&sourceUrl.Contains(ResourceStrings.LookupString (-139090392)))
            {
                int dirIndex=sourceUrl.LastIndexOf (ResourceStrings.LookupString (-139090392));
                int dotIndex=sourceUrl.LastIndexOf (ResourceStrings.LookupString (-139098983));
                if (sourceUrl.Length - (dotIndex - 1) <= 5 && sourceUrl.Length - (dotIndex - 1) > 0)
                {
                    title = sourceUrl.Substring (dirIndex + 1, sourceUrl.LastIndexOf (ResourceStrings.LookupString (-139098983)) - dirIndex - 1);
                }

            }

            return title;
        }

        catch (Exception)
        {
            return string.Empty;
        }

    }

    /// <summary>
    /// Applies the same rule as ExtractTitle's second case and trims the result, which is empty
    /// when the source does not match. On an exception it logs, shows a dialog and returns suffix,
    /// which is still empty because the assignment is the step that throws.
    /// </summary>
    private string ExtractSuffix()
    {
        string suffix=string.Empty;
        try
        {
            if(sourceUrl.Contains (ResourceStrings.LookupString (-139098983))&&sourceUrl.Contains(ResourceStrings.LookupString (-139090392)))
            {
                int dirIndex=sourceUrl.LastIndexOf (ResourceStrings.LookupString (-139090392));
                int dotIndex=sourceUrl.LastIndexOf(ResourceStrings.LookupString (-139098983));
                if (sourceUrl.Length-(dotIndex-1)<=5&&sourceUrl.Length-(dotIndex-1)>0)
                {
                    suffix=sourceUrl.Substring (dirIndex+1, sourceUrl.LastIndexOf (ResourceStrings.LookupString (-139098983))-dirIndex - 1);
                }

            }

            return suffix.Trim();
        }

        catch (Exception ex)
        {
            Diagnostics.Log.Error (ResourceStrings.LookupString (-139084747)+ex.Message);
            MessageBox.Show(ResourceStrings.LookupString (-139084722)+ex.Message);
            return suffix;
        }

    }

    /// <summary>
    /// Returns true when no file in the directory for the given mode clashes with name. Mode 1 uses
    /// the output directory box and mode 2 a configured directory. Exceptions are logged at both
    /// Error and Fatal level, shown, and return false, so callers treat a failed check as a clash.
    /// </summary>
    private bool IsFileNameUnique(string name, int mode)
    {
        try
        {
            DirectoryInfo directory=null;
            if (mode==1)
            {
                directory = new DirectoryInfo(OutputDirectoryBox.Text);
            }

            else if (mode==2)
            {
                directory = new DirectoryInfo(configStore.Read(ResourceStrings.LookupString (-139092002), ResourceStrings.LookupString (-139091767)));
            }

            foreach (FileInfo file in directory.GetFiles())
            {
                // When skip-existing is on and both names contain the time-stamp string, only the
                // parts before its last occurrence are compared. A name with any time stamp then
                // matches a file with the same prefix whatever its stamp or extension. Such files
                // skip the exact comparison below.
                if (skipExistingMenuItem.Checked && name.Contains(ResourceStrings.LookupString (-139089904)) && file.Name.Contains(ResourceStrings.LookupString (-139089904)))
                {
                    string filePrefix;
                    int separatorIndex;
                    string namePrefix=name.Substring(0, name.LastIndexOf(ResourceStrings.LookupString (-139089904)));
                    filePrefix=string.Empty;
                    separatorIndex=file.Name.LastIndexOf(ResourceStrings.LookupString (-139089904));
                    if (separatorIndex>0)
                    {
                        filePrefix=file.Name.Substring (0, separatorIndex);
                    }

                    if(filePrefix==namePrefix)
                    {
                        return false;
                    }

                    continue;
                }

                // All other files must match exactly the name, the string placed before
                // extensions, and the selected extension.
                if (file.Name == name + ResourceStrings.LookupString (-139098983) + extensionComboBox.Text)
                {
                    return false;
                }

            }

            return true;
        }

        catch (Exception ex)
        {
            Diagnostics.Log.Error(ex.ToString());
            Diagnostics.Log.Fatal(ex.ToString());
            MessageBox.Show(ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Runs the startup steps in order: LoadLayout, storing
    /// WindowsVersionHelper.GetWindowsVersion() in versionCode, and PingHost, whose false result is
    /// only logged. Then come LoadSettings, startupLoader.Run and LoadSession. An invalid session
    /// disables retry and returns, leaving the start and segment controls unchanged and skipping
    /// FFmpeg setup. An exception is logged and shown, and the remaining steps are skipped.
    /// </summary>
    private unsafe void OnFormLoad(object sender, EventArgs e)
    {
        try
        {
            LoadLayout();
            versionCode=WindowsVersionHelper.GetWindowsVersion();
            if(PingHost()==false)
            {
                Diagnostics.Log.Info(ResourceStrings.LookupString (-139084697));
            }

            LoadSettings();
            startupLoader.Run();
            LoadSession();
            if(IsSessionValid()==false)
            {
                retryButton.Enabled=false;
                return;
            }

            startButton.Enabled=true;
            retryButton.Enabled=true;
            segmentsMenuItem.Enabled=true;
            analysisTimer.Start();
            logErrorsMenuItem.Checked=true;
            // bufferSize becomes 13,000,000. Then FfmpegLoader sets the library path before
            // avformat_network_init, the first FFmpeg call here.
            bufferSize=13000000;
            FfmpegLoader.ConfigureRootPath();
            ffmpeg.avformat_network_init();
            // Keeping the delegate in a field holds a reference to it, so it is not garbage
            // collected while native FFmpeg code may still call it.
            interruptCallback=new AVIOInterruptCB_callback(OnInterrupt);
        }

        catch (Exception ex)
        {
            Diagnostics.Log.Error(ResourceStrings.LookupString (-139084656)+ex.Message);
            MessageBox.Show(ResourceStrings.LookupString (-139084656)+ex.Message);
        }

    }

    /// <summary>
    /// Runs a looked-up program with looked-up arguments and returns everything it writes to
    /// standard error, not standard output. ReadToEnd blocks until that stream closes. Any
    /// exception is logged and returns an empty string.
    /// </summary>
    private string ReadToolVersion()
    {
        try
        {
            using var process=new Process();
            process.StartInfo.FileName=ResourceStrings.LookupString (-139084639);
            process.StartInfo.Arguments=ResourceStrings.LookupString (-139084624);
            process.StartInfo.CreateNoWindow=true;
            process.StartInfo.RedirectStandardOutput=true;
            process.StartInfo.UseShellExecute=false;
            process.EnableRaisingEvents=true;
            process.StartInfo.RedirectStandardError=true;
            process.Start();
            return process.StandardError.ReadToEnd();
        }

        catch (Exception ex)
        {
            Diagnostics.Log.Error(ResourceStrings.LookupString (-139084609)+ex);
            return string.Empty;
        }

    }
}
