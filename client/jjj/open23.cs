/*
 * Opens, reuses, looks up and closes popup windows that each host a WebBrowser, driven by
 * backtick-delimited argument strings. HandleOpenRequest reads a command from the argument and
 * either builds a new open23 window or acts on one already registered under its id. Two pieces of
 * static state are shared: PopupRegistry maps ids to their windows, and openstr holds the open ids
 * as a backtick-separated list. The constructor adds its id to openstr, and the FormClosing
 * handler removes it and drops the registry entry, so a window with an id is tracked from
 * construction until it closes.
 */
using System;
using System.Collections;


using System.Text.RegularExpressions;

using System.Drawing;
using System.Windows.Forms;


namespace jjj
{
    /// <summary>
    /// Form wrapping one WebBrowser that fills its client area; size, border, title, URL and id all
    /// come from the argument string given to the constructor.
    /// </summary>
    [Serializable]
    public class open23 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Dispatches on the 22 field (go, new, get or close), and any other value does nothing. It
        /// returns the registered window only for get with a known id, and null in every other
        /// case.
        /// </summary>
        public static object HandleOpenRequest(object g)
        {
            object popup = null;

            // An argument without a leading backtick gets the `22 prefix before the 22 field is
            // read, e.g. "go" becomes "`22go".
            if (!System.Convert.ToString(g).StartsWith("`", StringComparison.Ordinal))
            {
                g = "`22" + g;
            }


            object command = ScriptBridge.ExtractDelimited(g, "22");

            string url = "";
            IDictionary registry = (IDictionary)open23.PopupRegistry;

            switch (System.Convert.ToString(command))
            {
                case "go":

                    object id = ScriptBridge.ExtractDelimited(g, "id");
                    if (System.Convert.ToString(id) == "")
                    {
                        new open23(g).Show(AppHost.client.AppSettings.fm1.Owner);
                    }
                    else
                    {
                        // openstr, not the registry, decides whether the id is already open.
                        // Wrapping the id in backticks keeps "a" from matching inside "`ab`". An
                        // open id reuses its existing window and only navigates it to the new ur
                        // value.
                        if (System.Convert.ToString(open23.openstr).IndexOf("`" + id + "`", StringComparison.Ordinal) == -1)
                        {
                            registry[id] = new open23(g);
                            ((System.Windows.Forms.Form)registry[id]).Show(AppHost.client.AppSettings.fm1.Owner);
                        }
                        else
                        {
                            url = AppHost.client.WebPage.urlWork(System.Convert.ToString(ScriptBridge.ExtractDelimited(g, "ur")));

                            object browser = ((open23)registry[id]).WebBrowserControl;
                            ((WebBrowser)browser).Navigate(url);
                        }
                    }


                    break;
                case "new":

                    id = ScriptBridge.ExtractDelimited(g, "id");
                    // Without an id the window is never tracked. ty=msg windows are shown TopMost
                    // with no owner, and all others are owned by the owner of fm1.
                    if (System.Convert.ToString(id) == "")
                    {
                        open23 fm = new open23(g);
                        if (System.Convert.ToString(ScriptBridge.ExtractDelimited(g, "ty")) == "msg")
                        {
                            fm.TopMost = true;
                            fm.Show();
                        }
                        else
                        {
                            fm.Show(AppHost.client.AppSettings.fm1.Owner);
                        }
                    }
                    else
                    {
                        // Unlike go, an id that is already open is left alone, with no new window
                        // and no navigation.
                        if (System.Convert.ToString(open23.openstr).IndexOf("`" + id + "`", StringComparison.Ordinal) == -1)
                        {
                            registry[id] = new open23(g);

                            if (System.Convert.ToString(ScriptBridge.ExtractDelimited(g, "ty")) == "msg")
                            {

                                ((System.Windows.Forms.Form)registry[id]).TopMost = true;

                                ((System.Windows.Forms.Control)registry[id]).Show();
                            }
                            else
                            {
                                ((System.Windows.Forms.Form)registry[id]).Show(AppHost.client.AppSettings.fm1.Owner);
                            }


                        }
                    }



                    break;
                case "get":
                    id = ScriptBridge.ExtractDelimited(g, "id");
                    // A missing id and a DBNull entry both yield null.
                    if (registry[id] == null || registry[id] is System.DBNull)
                        popup = null;
                    else
                        popup = registry[id];
                    break;
                case "close":
                    id = ScriptBridge.ExtractDelimited(g, "id");
                    // Close raises FormClosing, so thisclose clears the id from openstr and the
                    // registry. An unknown id does nothing.
                    if (!(registry[id] == null || registry[id] is DBNull))
                    {
                        ((System.Windows.Forms.Form)registry[id]).Close();
                    }
                    break;
            }
            return popup;
        }


        /// <summary>
        /// Maps each id to its open23 window; HandleOpenRequest adds entries and thisclose removes
        /// them.
        /// </summary>
        public static object PopupRegistry = new Hashtable();
        /// <summary>
        /// Open ids joined by backticks, always starting with one. With windows a and b open it
        /// reads "`a`b`", and with none it is "`".
        /// </summary>
        public static object openstr = "`";



        public object WebBrowserControl;
        /// <summary>
        /// Raw argument string the window was built from; thisclose reads the id again from here.
        /// </summary>
        public object QueryArgs;

        public open23(object n)
        {


            QueryArgs = n;
            object id = ScriptBridge.ExtractDelimited(n, "id");

            WebBrowserControl = new WebBrowser();
            this.SuspendLayout();
            // 
            // webBrowser1 
            // 

            ((WebBrowser)WebBrowserControl).Dock = DockStyle.Fill;

            ((WebBrowser)WebBrowserControl).Location = new Point(0, 0);
            ((WebBrowser)WebBrowserControl).MinimumSize = new System.Drawing.Size(20, 20);
            ((WebBrowser)WebBrowserControl).Name = "webBrowser1";
            ((WebBrowser)WebBrowserControl).Size = new Size(392, 359);
            ((WebBrowser)WebBrowserControl).TabIndex = 0;



            // A missing w3 or h3 falls back to 392 by 359, matching the browser's size. These
            // values set the client size, not the outer window size.
            object w3 = ScriptBridge.ExtractDelimited(QueryArgs, "w3");
            object h3 = ScriptBridge.ExtractDelimited(QueryArgs, "h3");
            if (System.Convert.ToString(w3) == "")
                w3 = 392;
            if (System.Convert.ToString(h3) == "")
                h3 = 359;


            // Coerce2 turns either the extracted value or the integer default into Int32.
            Size cs = new Size((int)Microsoft.JScript.Convert.Coerce2(w3, TypeCode.Int32, false), (int)Microsoft.JScript.Convert.Coerce2(h3, TypeCode.Int32, false));
            this.ClientSize = cs;


            this.Controls.Add((Control)WebBrowserControl);


            object ty = ScriptBridge.ExtractDelimited(QueryArgs, "ty");
            // An empty ty gives a sizable tool window, and none or 2 gives no border. Any other
            // value, such as msg, keeps the default border.
            if (System.Convert.ToString(ty) == "")
                this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            else if (System.Convert.ToString(ty) == "none" || System.Convert.ToString(ty) == "2")
                this.FormBorderStyle = FormBorderStyle.None;


            // Name is open23 followed by the id, e.g. open23main for id main.
            this.Name = "open23" + id;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = System.Convert.ToString(ScriptBridge.ExtractDelimited(QueryArgs, "01"));
            this.StartPosition = FormStartPosition.CenterScreen;

            ((WebBrowser)WebBrowserControl).ObjectForScripting = AppHost.client.AppSettings.fm1;

            // tp=1 makes the window TopMost regardless of ty.
            if (AppHost.client.ClientData.Gt3(System.Convert.ToString(QueryArgs), "tp") == "1")
                this.TopMost = true;

            // The URL passes through urlWork before navigation. An empty ur leaves the browser
            // without navigation.
            string url = AppHost.client.ClientData.Gt3(System.Convert.ToString(QueryArgs), "ur");
            if (url != "")
            {
                url = AppHost.client.WebPage.urlWork(url);
                ((WebBrowser)WebBrowserControl).Navigate(url);
            }

            this.ResumeLayout(false);
            // The id is added to openstr only after layout is done. Windows without an id are
            // never added, so any number of them can be open.
            if (System.Convert.ToString(id) != "")
                open23.openstr = System.Convert.ToString(open23.openstr) + id + "`";


            // This handler keeps openstr and PopupRegistry matched to windows, however they are
            // closed, including by the user.
            FormClosing += new FormClosingEventHandler(thisclose);

        }


        /// <summary>
        /// Undoes the tracking for this window's id. Windows without an id return early because
        /// they were never added.
        /// </summary>
        public virtual void thisclose(object sender, FormClosingEventArgs e)
        {
            object id = ScriptBridge.ExtractDelimited(QueryArgs, "id");
            if (System.Convert.ToString(id) == "")
                return;
            // The id is escaped so regex characters in it match literally. Only the first
            // occurrence is replaced, by a single backtick, so removing a from "`a`b`" leaves
            // "`b`".
            open23.openstr = new Regex(Regex.Escape("`" + id + "`")).Replace(System.Convert.ToString(open23.openstr), "`", 1);
            ((IDictionary)open23.PopupRegistry).Remove(id);
        }
    }

    [Serializable]
    public class ScriptableWebBrowser : System.Windows.Forms.WebBrowser
    {
        public static void DocumentTitleChanged3() { }

        public static void newWin(object g)
        {
        }
    }

    [Serializable]
    public class edit5
    {
    }

    [Serializable]
    public class iframe5
    {
    }

    [Serializable]
    public class FunctionHost
    {
    }
}
