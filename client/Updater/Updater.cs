using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.IO.Compression;
using System.Threading;
using System.Diagnostics;
namespace Updater
{
    /// <summary>
    /// 文件工具
    /// </summary>
    public class FileHelper
    {
        /// <summary>
        /// </summary>
        /// <param name="fn"></param>
        /// <param name="toDir"></param>
        public static void dpFile(string fn, string toDir)
        {
            FileStream fileR = new FileStream(fn, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            byte[] rBytes = new Byte[1024];
            int rByte;
            MemoryStream ms = new MemoryStream();
            using (GZipStream gzipR = new GZipStream(fileR, CompressionMode.Decompress))
            {
                while (true)
                {
                    rByte = gzipR.Read(rBytes, 0, rBytes.Length);
                    if (rByte <= 0) break;
                    ms.Write(rBytes, 0, rByte);
                }
            }
            fileR.Close();
            ms.Seek(0, SeekOrigin.Begin);

            int n2 = ms.ReadByte();
            byte[] b2 = new Byte[n2];
            ms.Read(b2, 0, n2);
            int n1 = byteToInt(b2);
            b2 = new Byte[n1];

            ms.Read(b2, 0, n1);
            string s = System.Text.Encoding.UTF8.GetString(b2);
            
            string fs3 = s;
            string[] fss;
            fss = fs3.Split('|');
            if (!toDir.EndsWith(Path.DirectorySeparatorChar.ToString())) toDir += Path.DirectorySeparatorChar;
            string baseDir = Path.GetFullPath(toDir);
            int run3 = 0;
            while (true)
            {
                n2 = ms.ReadByte();
                if (n2 == -1) break;
                    if (run3 == fss.Length) {
                        break;
                    }
                b2 = new Byte[n2];
                ms.Read(b2, 0, n2);
                n1 = byteToInt(b2);
                bool tobin = true;
                b2 = new Byte[n1];
                ms.Read(b2, 0, n1);
                string target = Path.GetFullPath(filepath(toDir + fss[run3]));
                if (!target.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                {
                    run3++;
                    continue;
                }
                FileInfo fileTemp = new FileInfo(target);
                if ( fileTemp.Exists){
                    if (fileTemp.Length != n1)
                    fileTemp.Delete();
                    else {
                        byte[] b3 = new Byte[n1];
                        fileR = (FileStream)fileTemp.OpenRead();
                        fileR.Read(b3, 0, n1);
                        fileR.Close();
                        if (byteEquals(b3, b2)) tobin = false;
                    }
                }
                if (tobin){
                if (!fileTemp.Directory.Exists)
                    fileTemp.Directory.Create();
                fileR = (FileStream)fileTemp.OpenWrite();
                fileR.Write(b2, 0, n1);
                    }
                fileR.Close();
                run3++;
                    }
            ms.Close();
            ms.Dispose();
        }
        //--------------------------------------------------------
        public static int byteToInt(byte[] b)
        {
            int r = 0;
            int b2 = 1;
            for (int i = b.Length - 1; i >= 0; i--)
            {
                r = r + b2 * b[i];
                b2 = b2 * 256;
            }
            return r;
        }
        public static bool byteEquals(byte[] b, byte[] b2)
        {
            int l = b.Length;
            if (l != b2.Length) return false;
            for (int i = 0; i < l; i++)
            {
                if (b[i] != b2[i]) return false;
            }
            return true;
        }
        public static string filepath(string n)
        {
            if (n.StartsWith(@"\\"))
            {
            }
            else if (n.IndexOf(":") == -1 && !n.StartsWith("/"))
            {
                n = AppState.SysDirectory + n;
            }
            if (n.StartsWith(@"\\"))
                n = n.Replace("/", @"\"); else
                n = n.Replace(@"\", "/");
            return n;
        }
        /// <summary>
        /// 写文件，自动添加路径，文件名可用相对路径，路径分隔符用\，但也支持反斜杠，会自动替换
        /// </summary>
        /// <param name="text3"></param>
        /// <param name="filename3"></param>
        public static void WriteText(string text3, string filename3)
        {
            filename3 = filepath(filename3);
            FileInfo fd=new FileInfo(filename3);
            if (!fd.Directory.Exists) fd.Directory.Create();
            try
            {
                System.IO.StreamWriter fileWrite = new StreamWriter(filename3, false);
                fileWrite.Write(text3);
                fileWrite.Close();
            }
            catch { }
        }
        /// <summary>
        /// 读文件，自动添加路径，文件名可用相对路径，路径分隔符用\，但也支持反斜杠，会自动替换
        /// </summary>
        /// <param name="filename3"></param>
        /// <returns></returns>
        public static string ReadText(string filename3)
        {
            filename3 = filepath(filename3);
            System.IO.StreamReader fileRead = null;
            System.IO.FileStream f = null;
            try
            {
                if (!File.Exists(filename3)) return ("");
                f = new FileStream(filename3, FileMode.Open, FileAccess.Read);
                fileRead = new StreamReader(f);
                string fileContent = fileRead.ReadToEnd();
                fileRead.Close();
                f.Close();
                return fileContent;
            }
            catch
            {
                if (fileRead != null) fileRead.Close();
                if (f != null) f.Close();
            }
            return "";
        }
        /// <summary>
        /// 数字转成字节数组
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static byte[] intToByte(int c)
        {
            byte[] bs = new byte[9];
            byte b, d;
            b = 8;
            while (true)
            {
                d = (byte)(c % 256);
                bs[b] = d;
                c = (c - d) / 256;
                if (c == 0) break;
                b--;
            }
            byte[] bs2 = new byte[9 - b];
            for (int i = b; i < 9; i++)
                bs2[i - b] = bs[i];
            return bs2;
        }

        /// <summary>
        /// 将时间转成整形分钟数。
        /// 计算方法(((年-2003)*12+月)*31+日)*24*60+时*60+分
        /// </summary>
        /// <returns></returns>
        public static int IntTime()
        {
            DateTime d = DateTime.Now;
            return ((d.Year - 2003) * 535680 + d.Month * 44640 + d.Day * 1440 +
                d.Hour * 60 + d.Minute);
        }

        /// <summary>
        /// 文件比较是否相同，比较大小和内容
        /// </summary>
        /// <param name="fn1"></param>
        /// <param name="fn2"></param>
        /// <returns></returns>
        public static bool fileSame(string fn1, string fn2)
        {
            FileInfo fi1 = new FileInfo(fn1);
            FileInfo fi2 = new FileInfo(fn2);
            if (!fi1.Exists || !fi2.Exists) return false;
            if (fi1.Length != fi2.Length) return false;
            FileStream fs1 = new FileStream(fn1, FileMode.Open);
            FileStream fs2 = new FileStream(fn2, FileMode.Open);
            bool same = true;
            byte[] data = new byte[4024];
            byte[] data2 = new byte[4024];
            while (same)
            {
                int lensr = fs1.Read(data, 0, 4024);
                if (lensr == 0) break;
                fs2.Read(data2, 0, 4024);
                for (int i = 0; i < lensr; i++)
                {
                    if (data[i] != data2[i])
                    { same = false; break; }
                }
            }
            fs1.Close();
            fs2.Close();
            fs1.Dispose();
            fs2.Dispose();
            return same;
        }
        public static string jdpath(string ph)
        {
            if (ph.IndexOf(@"/") != -1) ph = ph.Replace(@"/", @"\");
            int i;
            i = ph.LastIndexOf(@"\");
            ph = ph.Substring(0, i);
            if (ph == @"5sys") return @"5sys\j.jd";
            else if (ph.StartsWith(@"5sys\"))
            {
                return @"5sys\" + ph.Substring(0, 5) + ".jd";
            }
            else if (ph.EndsWith(@"\5")) return ph + @"\j.jd";
            i = ph.IndexOf(@"\") + 1;
            return ph.Substring(0, i) + @"5\" + ph.Substring(i) + ".jd";
        }
        
        public static void restart3()
        {
            if (AppState.frameworkVer == 1)
            {
                System.Diagnostics.Process.Start(
                    AppState.path3 + @"5FrameWork\vm.exe", "\"" + AppState.path3 + @"5sys\new3.exe""");
            }
            else if (AppState.frameworkVer == 3)
            {
                System.Diagnostics.Process.Start(
                filepath(AppState.path3 + @"5sys\new3.exe"));
            }
            else
            {
                System.Diagnostics.Process.Start(
                    AppState.path3 + @"5sys\new4.exe");
            }
            
        }
        public static void copy3(){
            if (AppState.frameworkVer == 1)
            {
                System.Diagnostics.Process.Start(AppState.path3 + @"5FrameWork\vm.exe",
                    "\"" + AppState.path3 + @"5sys\new3b.exe"" new");
            }
            else if (AppState.frameworkVer == 3)
            {
                System.Diagnostics.Process.Start(
                    filepath(AppState.path3 + @"5sys\new3b.exe"), "new");
            }
            else
            {
                System.Diagnostics.Process.Start(
                    AppState.path3 + @"5sys\new4b.exe", "new");
            }
        }
        /// <summary>
        /// 返回：1重新启动，2不用重启，3重启出错
        /// </summary>
        /// <returns></returns>
        public static int firstRun()
        {
            string[] p=Environment.GetCommandLineArgs();
            int r = 2;
            if (p.Length > 1)
            {
                if (p[1] == "new") r = 1;
                else if (p.Length >2){
                    if (p[2] == "new") r = 1;
                }
            }
            if (r == 2) return 2;
            AppState.AppendMessage("更新升级程序中...");
            System.Threading.Thread.Sleep(451);
            FileInfo fi;
            string fi2="5sys/new3.exe";
            if (AppState.frameworkVer == 4)
            {
                fi2 = "5sys/new4.exe";
                fi = new System.IO.FileInfo(AppState.path3 + @"5sys/new4b.exe");
            }
            else
            {
                fi = new System.IO.FileInfo(AppState.path3 + @"5sys/new3b.exe");
            }
            if (!fi.Exists) return 2;
            FileInfo fi3 = new System.IO.FileInfo(AppState.path3 + fi2);
            string fn3 = fi3.FullName;
            AppState.AppendMessage("开始删除文件" + fi3.FullName);
            try
            {
                if (fi3.Exists) fi3.Delete();
            }
            catch
            {
                try
                {
                    System.Threading.Thread.Sleep(111);
                    if (fi3.Exists) fi3.Delete();
                }
                catch (Exception er)
                {
                    AppState.AppendMessage("删除文件" + fn3 + "删除失败!");
                    AppState.AppendMessage(er.Message);
                    return 3;
                }
            }
            fi3.Refresh();
            System.Threading.Thread.Sleep(111);
            AppState.AppendMessage("复制文件" + fi.FullName);
            try { fi.CopyTo(fn3); }
            catch
            {
                try
                {
                    System.Threading.Thread.Sleep(111);
                    fi.CopyTo(fn3);
                }
                catch (Exception er)
                {
                    AppState.AppendMessage("复制" + fn3 + "删除失败!");
                    AppState.AppendMessage(er.Message);
                    return 3;
                }
            }
            AppState.AppendMessage("重启程序！");
            return 1;
        }
    }

    class WebHelper
    {
        /// <summary>
        /// 读取http资源返回字符串
        /// </summary>
        /// <param name="url3"></param>
        /// <param name="encoding3"></param>
        /// <returns></returns>
        public static string httpget(string url3, string encoding3)
        {
            if (url3.LastIndexOf(":",11) == -1) url3 = AppState.webaddress + url3;
            System.Net.WebClient wc = new System.Net.WebClient();
            string s = "";
            try
            {

                if (encoding3 != null && encoding3 != "")
                {

                    wc.Encoding = System.Text.Encoding.GetEncoding(encoding3);
                }
                else wc.Encoding = Encoding.UTF8;
                s = wc.DownloadString(url3);
            }
            catch 
            {
            }
            wc.Dispose();
            return s;
        }
        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="url"></param>
        /// <param name="savepath"></param>
        /// <returns></returns>
        public static string downfile(string url, string savepath)
        {
            if (url.LastIndexOf(":",11) == -1) url = AppState.webaddress + url;
            url = url.Replace("\\","/");
            FileInfo fi = new FileInfo(FileHelper.filepath(savepath));
            if (fi.Exists) fi.Delete(); else if (!fi.Directory.Exists) fi.Directory.Create();
            System.Net.WebClient wc = new System.Net.WebClient();
            try
            {
                wc.DownloadFile(url, fi.FullName);
            }
            catch (Exception ed)
            {
                return "`--er`08下载失败：" + ed.Message;
            }
            wc.Dispose();
            fi.Refresh();
            if (!fi.Exists) return "`--er`08没有下载到文件";
            return "`--ok`";
        }
    }

    public class UpdateRunner {
       
        private static System.Net.WebClient netd;
        public static void Run() {
            
            AppState.faid = TableDatabase.GetTagValue(AppState.UserOption, "fa");
            AppState.webaddress = TableDatabase.GetTagValue(AppState.UserOption, "nt");
            string ss=TableDatabase.ExecuteRequest("`22tr`dbupdatec`tbver`ss@i=" + AppState.faid);
            AppState.webaddress = TableDatabase.GetTagValue(AppState.UserOption, "nt");

            int isfirst = FileHelper.firstRun();
            if (isfirst  == 3) return;
            if (isfirst == 1)
            {
                AppState.text = "`tyrestart";
                return;
            }

            string typ;
            if (AppState.frameworkVer < 4) typ = "3"; else typ = AppState.frameworkVer.ToString();
            string url1 = AppState.webaddress + "b.aspx?g="
                + "`11client`22update1"
                + "`fv" + typ
                + "`fa" + AppState.faid
                + "`hs"+HashUtil.filehash(FileHelper.filepath(AppState.path3 + @"5sys\new"+typ + ".exe"));
            string ultext = WebHelper.httpget(url1, null);
            answer = ultext;
            string urltext3 = "";
            int run3=ultext.IndexOf("^");
            if (run3 != -1) urltext3 = ultext.Substring(0, run3); else urltext3 = ultext;
            string ok = TableDatabase.GetTagValue(urltext3, "ok");
            if (ok != "1")
            {
                er(url1 + "\r\n更新失败，未读取到服务器返回的信息，可能是网络原因，或是服务器故障！");
                return;
            }

            string tt = TableDatabase.GetTagValue(urltext3, "ty");
            if (tt == "new") {
                AppState.AppendMessage("更新程序本身有新版本，下载更新程序");
                downnew3();
                return; 
            }
            AppState.text = "`tytitle`01更新程序 本地版本：" + TableDatabase.GetTagValue(AppState.UserOption, "vr")
                        + " 服务器上版本：" + TableDatabase.GetTagValue(urltext3, "vr")
                        +"";
            AppState.AppendMessage("开始进行本地文件比较");
            listrun();
        }
        private static void downnew3(){
            FileInfo fi;
            if (AppState.frameworkVer == 4)
                fi = new System.IO.FileInfo(AppState.SysDirectory + "/new4b.exe"); else
            fi=new System.IO.FileInfo(AppState.SysDirectory + "/new3b.exe");
            if (fi.Exists) fi.Delete();
            string rr2=WebHelper.downfile(AppState.webaddress + "b.aspx?g=`11client`22new2`fa"+ AppState.faid+
                        "`nv"+AppState.frameworkVer
                                 , fi.FullName);
            if (TableDatabase.GetTagValue(rr2, "--") == "er")
            {
                er(TableDatabase.GetTagValue(rr2, "08")+"\r\n"+ AppState.webaddress + "b.aspx?g=`11client`22new2`fa" + AppState.faid);
                return;
            }
            if (HashUtil.filehash(fi.FullName) != TableDatabase.GetTagValue(answer,"hs"))
            {
                er("下载升级程序出错，大小与验证的大小不一致，请重试或检查网络情况！\r\n"
                    + HashUtil.filehash(fi.FullName)+"\r\n"
                    + TableDatabase.GetTagValue(answer,"hs")+"\r\n"+answer);
                return ;
            }
            AppState.text = "`tycopy";
            System.Threading.Thread.Sleep(111);
        }
        public static void listrun() {
            string s1 = "";
            string[] aa;
            aa = answer.Split('^');
            string b1 = "";
            string sr = "";
            int r; string b2,f3,f4,ss;
            int run3 = 1;
            string flist;
            while (run3 < aa.Length)
            {
                b2 = TableDatabase.GetTagValue(aa[run3], "@i");
                if (b2 != "")
                {
                    s1 = s1 + aa[run3] + "\r\n";
                    ss = TableDatabase.GetTagValue(aa[run3], "01");
                    f3 = TableDatabase.GetTagValue(aa[run3], "fn");
                    if (f3 != "")
                    {
                        if (f3.IndexOf(".") == -1)
                        {
                            r = ss.LastIndexOf(".");
                            f3 = f3 + ss.Substring(r);
                        }
                    }
                    else
                    {
                        f3 = ss;
                    }
                    if (f3.StartsWith("@"))
                        f3 = f3.Substring(1);
                    else if (f3.IndexOf("\\") == -1)
                    {
                        f4 = TableDatabase.GetTagValue(aa[run3], "dr");
                        if (f4 == "@")
                        {
                            f4 = "";
                        }
                        else
                            f4 = f4 + "\\";
                        f3 = f4 + f3;

                    }

                    string s2 = HashUtil.filehash(FileHelper.filepath(AppState.path3 + f3));
                    if (s2 != TableDatabase.GetTagValue(aa[run3],"hs"))
                    {
                        b1 = b1 + "|" + b2;
                        flist = "^`01" + b2 + ".fn`fn@" + f3;
                        sr = sr + flist;
                    }
                }
                run3++;
            }
            FileHelper.WriteText(s1, "5454.txt");
            if (sr == "")
            {
                ss = TableDatabase.GetTagValue(answer, "vr");
                if (ss != "" && ss != "0")
                    TableDatabase.ExecuteRequest("`22trmake`dbupdatec`tbver^" +
                            "`ss@i=" + AppState.faid + "`@i" + AppState.faid + "`nw2`vr" + ss);
                er("所有文件都是最新的，不需要升级！");
                AppState.progress1 = 1000;
                return;
            }
            string b3 = HashUtil.strhash(b1);
            string url = AppState.webaddress + "b.aspx?g="
                + "`11client`22updatelist"
                + "`vr" + TableDatabase.GetTagValue(AppState.UserOption, "vr")
                + "`fa" + AppState.faid
                + "`hs" + b3
                + sr;
            answer=WebHelper.httpget(url, null);
            if (TableDatabase.GetTagValue(answer, "zi") == b3)
            {
                downzip();
            }
            else er("更新失败！");
        }
        #region 下载文件
        private static string answer;
        public static  void downzip()
        {

            netd = new System.Net.WebClient();
            netd.DownloadDataCompleted += new System.Net.DownloadDataCompletedEventHandler(downend);
            netd.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(downloadProgress);
            netd.DownloadDataAsync(new Uri(AppState.webaddress + "5file/update/" + AppState.faid + "zip/" 
                + TableDatabase.GetTagValue(answer,"zi")+ ".zip"));
            AppState.progress1 = 150;
        }

        public static void downend(object sender, System.Net.DownloadDataCompletedEventArgs e)
        {
            if (e.Error != null) failure(e.Error); else success(e.Result);
        }
        private static void success(byte[] p)
        {
            AppState.progress1 = 900;
            FileInfo fi = new FileInfo(FileHelper.filepath("5b\\"+ AppState.faid+".zip"));
            if (fi.Exists) fi.Delete(); else if (!fi.Directory.Exists) fi.Directory.Create();
            FileStream fs = new FileStream(fi.FullName, FileMode.CreateNew);
            fs.Write(p, 0, p.Length);
            fs.Close();
            System.Threading.Thread.Sleep(11);
            fi.Refresh();
            if (!fi.Exists)
            {
                er("写入文件失败！");
                return;
            }
            if (HashUtil.filehash(fi.FullName) != TableDatabase.GetTagValue(answer,"hs"))
            {
                er("下载的文件检验错误，需重新下载！");
                return;
            }
            dfile();
        }
        private static void dfile()
        {
            try
            {
                FileHelper.dpFile(FileHelper.filepath("5b\\" + AppState.faid + ".zip"), AppState.path3);
                System.Threading.Thread.Sleep(11);
                FileInfo fi = new FileInfo(FileHelper.filepath("5b\\" + AppState.faid + ".zip"));
                if (fi.Exists) fi.Delete();
            }
            catch (Exception ex)
            {
                er(ex.Message);
                return;
            } 

            TableDatabase.ExecuteRequest("`22trmake`dbupdatec`tbver^" +
           "`ss@i=" + AppState.faid + "`@i" + AppState.faid + "`nw2`vr" + TableDatabase.GetTagValue(answer, "vr"));
            
            AppState.AppendMessage("更新完成。");
            AppState.RunState = 3;
        }

        private static void failure(Exception exception)
        {
            er("出错：" + exception.Message);
        }

        private static void downloadProgress(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            long l;
            if (e.TotalBytesToReceive > 3333)
            {
                l = (((long)e.BytesReceived * 700) / e.TotalBytesToReceive);
            }
            else
            {
                l = 10;
            }
            AppState.progress1 = 150 + (int)l;
        }
        #endregion
        static void er(string e) {
            AppState.AppendMessage(e);
            AppState.alertstr = e;
            AppState.RunState = 2;
        }
    }
    public class HashUtil
    {
        /// <summary>
        /// 取文件哈希值
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static string filehash(string filename)
        {
            FileInfo f = new FileInfo(filename);
            if (!f.Exists) return "";
            int[] b = { 4, 3, 2, 1, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 8, 7, 6, 5, 4, 3};
            FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
            int i = fs.ReadByte();
            int j = 0;
            while (i != -1)
            {
                j++;
                if (j == 20) j = 0;
                b[j] += i;
                i = fs.ReadByte();
            }
            fs.Close();
            fs.Dispose();
            char[] s2 = new char[20];
            string s1 = "abcdefghijklmnopqrstuvwxyz0123456789";
            for (int i3 = 0; i3 < 20; i3++) s2[i3] = s1[b[i3] % 36];
            return new string(s2)+intto36(f.Length, null);
        }
        /// <summary>
        /// 进制转换
        /// </summary>
        /// <param name="num"></param>
        /// <param name="chars"></param>
        /// <returns></returns>
        public static string intto36(long num, string chars)
        {
            if (chars == null || chars == "")
            {
                chars = "0123456789abcdefghijklmnopqrstuvwxyz";
            }
            if (num == 0) return "0";

            StringBuilder sb = new StringBuilder();
            while (num > 0)
            {

                sb.Insert(0, chars[(int)(num % chars.Length)]);
                num /= chars.Length;

            }
            return sb.ToString();
        }
        public static string strhash(string t)
        {
            byte[] b = System.Text.Encoding.UTF8.GetBytes(t);
            int[] a = { 4, 3, 2, 1, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 8, 7, 6, 5, 4, 3 };
            int j = t.Length % 20;
            int i = 0;
            int c,e;
            while (i < b.Length)
            {
                j++;
                if (j == 20) j = 0;
                c = b[i] % 36;
                e = (byte)((b[i]-c) / 36);
                a[j] += c;
                if (e != 0)
                {
                    j++;
                    if (j == 20) j = 0;
                    a[j] += e;
                }
                i++;
            }
            char[] s2 = new char[20];
            string s1 = "abcdefghijklmnopqrstuvwxyz0123456789";
            for (i = 0; i < 20; i++) s2[i] = s1[a[i] % 36];
            return new string(s2);
        }
    }
    public class AppState
    {
        /// <summary>
        /// 输入的用户串
        /// </summary>
        public static string UserOption;
        /// <summary>
        /// 更新类别
        /// </summary>
        public static string faid;
        /// <summary>
        /// 服务器地址
        /// </summary>
        public static string webaddress = "";
        public static string text;
        private static string exeVersionTag;
        private static string path3b = null;
        private static string pathb = null;
        /// <summary>
        /// 总目录
        /// </summary>
        public static string path3
        {
            get {
                if (path3b == null) pathwork();
                return path3b;
                            }
        }
        /// <summary>
        /// 本目录
        /// </summary>
        public static string thispath
        {
            get
            {
                if (thispath3 == "") thispath3 = System.Windows.Forms.Application.StartupPath;
                return thispath3; 
            }
        }
        /// <summary>
        /// 5sys目录
        /// </summary>
        public static string SysDirectory {
            get {
                if (pathb == null) pathwork();
                return pathb;
            }
        }
        /// <summary>
        /// 计算总目录和5sys目录
        /// </summary>
        public static void pathwork()
        {
            DirectoryInfo di = new DirectoryInfo(thispath);
            path3b = di.Parent.FullName;
            if (!path3b.EndsWith(Path.DirectorySeparatorChar.ToString())) path3b += Path.DirectorySeparatorChar;
            pathb = path3b + "5sys" + Path.DirectorySeparatorChar;
        }

        public static string info3 = "";
        public static int progress1 = 0;
        /// <summary>
        /// 程序步骤
        /// </summary>
        public static int RunState = 1;
        public static string alertstr = "";
        public static void AppendMessage(string s)
        {
            info3 = info3 + s + "\r\n";
            endStr = s;
        }
        public static string endStr = "";
        public static string PcsText = "";
        public static int netVer = 0;
        public static int frameworkVer {
            get {
             if (netVer != 0) return netVer; 
                string p=thispath.Replace(Path.DirectorySeparatorChar, '\\');
                int i = p.LastIndexOf(@"\");
                string j = p.Substring(i).ToLower();
                if (j == @"\5framework") {
                    netVer=1;
                }
                else{
                    if (ExeVersionTag[0] == '4') netVer = 4;
                    if (ExeVersionTag[0] == '3') netVer = 3;
                    else
                    {
                        string s=Environment.Version.ToString();
                        if (s.Length >1 ) netVer = int.Parse(s.Substring(0,1));
                        if (netVer < 4) netVer = 3; else netVer = 4;
                    }
                }
                return netVer;
            }
        }
        public static string ExeVersionTag {
            get {
                if (exeVersionTag != null) return exeVersionTag;
                string p=Path.GetFileName(System.Windows.Forms.Application.ExecutablePath).ToLower();
                int l=p.LastIndexOf(".");
                if (l == -1) { exeVersionTag = "3"; return exeVersionTag; }
                p = p.Substring(0, l);
                l = p.LastIndexOf(@"new");
                if (l != -1 && l + 3 < p.Length) exeVersionTag = p.Substring(l + 3);
                else exeVersionTag="3";
                return exeVersionTag;
            }
            }
        internal static void erlog(string p)
        {
            FileHelper.WriteText(FileHelper.ReadText(@"5b\erlog.txt") + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + p + "\r\n", @"5b\erlog.txt");
        }
        internal static void Log(string ss)
        {
        }
        static string thispath3 = "";
    }
}
