/*
 * Static helpers for an AutoCAD add-in. They cover draw order, OSMODE switching, yes/no prompts,
 * text style lookups, per-user settings in the global configuration section, and per-drawing
 * settings stored as Xrecords in a dictionary under the named objects dictionary. They also handle
 * file lookup and relative paths, UCS conversion, erase/move/rotate by id or handle, command-line
 * spinners, selection shortcuts and analysis of nested picks. Database work runs in transactions
 * from AutoCADApplicationManager, and many methods catch exceptions and return a sentinel instead
 * of throwing. The SetDwg overloads write and the GetDwg overloads read the same dictionary, so
 * the value shape written decides which reader can decode it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;

namespace VellaVo.ACADTools
{
    public partial class SMTools
    {
        /// <summary>
        /// Initial capacity of the StringBuilder that FindFile passes to acedFindFile as its output
        /// buffer; FindFile treats a buffer that is still empty after the call as not found.
        /// </summary>
        private const int maxResultLength = 511;

        /// <summary>
        /// Binds acedFindFile exported by acad.exe with the Cdecl convention; the native side
        /// writes the resolved path into the passed StringBuilder, and FindFile ignores the
        /// returned status, judging success only by whether the buffer received text.
        /// </summary>
        [DllImport("acad.exe", EntryPoint = "acedFindFile", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        private static extern int acedFindFile(string fileName, StringBuilder result);

        /// <summary>
        /// Selects which DrawOrderTable operation Draworder performs; MoveAbove and MoveBelow place
        /// the moved ids relative to the reference id passed alongside, while MoveToTop and
        /// MoveToBottom ignore that reference.
        /// </summary>
        public enum draworderType
        {
            MoveToTop,
            MoveToBottom,
            MoveAbove,
            MoveBelow,
        }
        /// <summary>
        /// Reorders the given ids in the model space draw order table, whatever space is current.
        /// Everything runs in one transaction; if any step throws, the empty catch swallows it,
        /// Commit is skipped and disposing the transaction discards the change, so the caller sees
        /// neither an error nor a new order.
        /// </summary>
        public static void Draworder(ObjectIdCollection objIds, ObjectId objId, draworderType type)
        {
            using (Transaction tr = AutoCADApplicationManager.StartTransaction())
            {
                try
                {
                    Database acCurDb = AutoCADApplicationManager.WorkingDatabase;
                    // The block table is only read to find model space; the draw order table hangs
                    // off the model space record through its DrawOrderTableId.
                    BlockTable bt = tr.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
                    // Only the draw order table is opened for write, because its order is the only
                    // thing that changes; the block table and model space record stay read-only.
                    DrawOrderTable dot = tr.GetObject(btr.DrawOrderTableId, OpenMode.ForWrite) as DrawOrderTable;
                    switch(type)
                    {
                        case draworderType.MoveBelow:
                            // MoveBelow and MoveAbove need objId to be an entity in the same
                            // table; for the two Move-To cases objId is not consulted.
                            dot.MoveBelow(objIds, objId);
                            break;
                        case draworderType.MoveAbove:
                            dot.MoveAbove(objIds, objId);
                            break;
                        case draworderType.MoveToTop:
                            dot.MoveToTop(objIds);
                            break;
                        case draworderType.MoveToBottom:
                            dot.MoveToBottom(objIds);
                            break;
                    }
                    // Reached only when the chosen move did not throw; otherwise the catch below
                    // leaves the transaction uncommitted and the using block discards it.
                    tr.Commit();
                }
                catch { }
            }
        }
        /// <summary>
        /// Same as the collection overload but for one entity: objIdMain is wrapped in a
        /// one-element ObjectIdCollection because the DrawOrderTable methods take collections.
        /// objId is the reference for MoveAbove/MoveBelow and is ignored for the other two choices.
        /// </summary>
        public static void Draworder(ObjectId objIdMain, ObjectId objId, draworderType type)
        {
            using (Transaction tr = AutoCADApplicationManager.StartTransaction())
            {
                // The collection is built before the try; failures inside the try are still
                // swallowed and the transaction is disposed without a commit.
                ObjectIdCollection objIds = new ObjectIdCollection();
                objIds.Add(objIdMain);
                try
                {
                    Database acCurDb = AutoCADApplicationManager.WorkingDatabase;
                    BlockTable bt = tr.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
                    DrawOrderTable dot = tr.GetObject(btr.DrawOrderTableId, OpenMode.ForWrite) as DrawOrderTable;
                    switch (type)
                    {
                        case draworderType.MoveBelow:
                            dot.MoveBelow(objIds, objId);
                            break;
                        case draworderType.MoveAbove:
                            dot.MoveAbove(objIds, objId);
                            break;
                        case draworderType.MoveToTop:
                            dot.MoveToTop(objIds);
                            break;
                        case draworderType.MoveToBottom:
                            dot.MoveToBottom(objIds);
                            break;
                    }
                    tr.Commit();
                }
                catch { }
            }
        }
        /// <summary>
        /// 設定 osnap
        /// </summary>
        public static int SMCOSnap = 0;
        /// <summary>
        /// Last OSMODE value smOsmode was asked to set, or -1 before the first call; compared with
        /// the live OSMODE to tell whether snaps were changed outside this method in between.
        /// </summary>
        public static int SMCOSanpCk = -1;
        /// <summary>
        /// Sets OSMODE only when forced or when the live value still equals the value the previous
        /// call requested; otherwise it saves the live value in SMCOSnap, writes it back unchanged
        /// and returns it. Example: first call smOsmode(0, false) with OSMODE 37 takes the
        /// first-call branch, leaves 37 and returns 37; smOsmode(0, true) then sets 0; a later
        /// smOsmode(37, false) sees live 0 equal to the recorded 0 and sets 37.
        /// </summary>
        public static int smOsmode(int newOSnap, bool Force)
        {
            // OSMODE comes back boxed as a 16-bit integer, so it is unboxed as Int16 before
            // widening to int.
            int ck = (Int16)Application.GetSystemVariable("OSMODE");
            bool sameCK = true;
            // A recorded request that no longer matches the live value means OSMODE was changed
            // elsewhere; that value is saved and the new request is not applied unless forced. The
            // else branch covers the first call, when SMCOSanpCk is still -1 and SMCOSnap still
            // holds its initial 0.
            if(SMCOSanpCk != -1 && SMCOSanpCk != ck) { SMCOSnap = ck; sameCK = false; }
            else { if(SMCOSanpCk == -1 && SMCOSanpCk != SMCOSnap) { SMCOSnap = ck; sameCK = false; } }
            // Recorded before the decision, so even an unapplied request becomes the baseline the
            // next call compares against; a second unforced call therefore also declines unless
            // OSMODE has meanwhile been set to the requested value.
            SMCOSanpCk = newOSnap;
            if(sameCK || Force)
            {
                // The requested mode is applied and returned so the caller knows which snap bits
                // are active.
                Application.SetSystemVariable("OSMODE", newOSnap);
                return newOSnap;
            }
            else
            {
                // Writing the live value back leaves OSMODE as it was; the return value tells the
                // caller which mode is actually in effect.
                Application.SetSystemVariable("OSMODE", ck);
                return ck;
            }
        }
        /// <summary>
        /// Get Yes No
        /// </summary>
        /// <param name="prompt"></param>
        /// <param name="defVal"></param>
        /// <returns></returns>
        public static PromptResult GetYesNo(string prompt, bool defVal)
        {
            PromptResult pr;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            // Prompts on the active document's command line with exactly the keywords Yes and No;
            // pressing Enter accepts the default chosen by defVal. The caller reads the chosen
            // keyword from StringResult and must check Status, which is not OK when the user
            // cancels.
            PromptKeywordOptions pko = new PromptKeywordOptions(prompt);
            pko.Keywords.Add("Yes");
            pko.Keywords.Add("No");
            // The default must be one of the added keywords, which is why it is chosen from the
            // same two literal strings.
            pko.Keywords.Default = defVal ? "Yes" : "No";
            // The keyword list and default are appended to the prompt text, so the prompt passed
            // in should not list them itself.
            pko.AppendKeywordsToMessage = true;
            pr = ed.GetKeywords(pko);
            return pr;
        }
        /// <summary>
        /// 由字型名稱取得ObjectID
        /// </summary>
        /// <param name="styleName"></param>
        /// <returns>如果是NULL,代表沒有</returns>
        public static ObjectId GetTextStyleId(string styleName)
        {
            // Stays ObjectId.Null when the style name is not in the text style table, which is how
            // callers detect a missing style.
            ObjectId textStyleId = ObjectId.Null;
            Database db = AutoCADApplicationManager.WorkingDatabase;
            using (Transaction tr = AutoCADApplicationManager.StartTransaction())
            {
                TextStyleTable textStylePT = (TextStyleTable)tr.GetObject(db.TextStyleTableId, OpenMode.ForRead);
                // Has is checked first because indexing a symbol table with an unknown name throws
                // instead of returning Null.
                if (textStylePT.Has(styleName))
                {
                    textStyleId = textStylePT[styleName];
                }
                // Commit ends the read-only transaction; nothing in the table is modified.
                tr.Commit();
                tr.Dispose();
            }
            return textStyleId;
        }
        /// <summary>
        /// 取得字型尺寸大小
        /// </summary>
        /// <param name="styleName"></param>
        /// <returns></returns>
        public static double GetTextStyleSize(string styleName) 
        {
            // -1 is the not-found result, returned when the name is unknown or the record is
            // erased; a real text size is never negative, so callers can tell the two apart.
            double val = -1;
            ObjectId textStyleId = ObjectId.Null;
            Database db = AutoCADApplicationManager.WorkingDatabase;
            using (Transaction tr = AutoCADApplicationManager.StartTransaction())
            {
                TextStyleTable textStylePT = (TextStyleTable)tr.GetObject(db.TextStyleTableId, OpenMode.ForRead);
                if (textStylePT.Has(styleName))
                {
                    textStyleId = textStylePT[styleName];
                    // The record is opened separately because the table only yields its id; the
                    // erased check below keeps a deleted style from reporting its old value.
                    TextStyleTableRecord textStyleR = (TextStyleTableRecord)tr.GetObject(textStyleId, OpenMode.ForRead);
                    // TextSize is the fixed height stored on the style record, read only for a
                    // live record.
                    if (!textStyleR.IsErased) val = textStyleR.TextSize;
                    else val = -1;
                }
                else
                {
                    val = -1;
                }
                tr.Commit();
                tr.Dispose();
            }
            return val;
        }
        /// <summary>
        /// 取得字型 Obliquging
        /// </summary>
        /// <param name="styleName"></param>
        /// <returns></returns>
        public static double GetTextStyleObliquingAngle(string styleName)
        {
            // Same lookup as GetTextStyleSize: -1 for an unknown or erased style, otherwise the
            // ObliquingAngle stored on the style record, in radians as the .NET API reports it.
            double val = -1;
            ObjectId textStyleId = ObjectId.Null;
            Database db = AutoCADApplicationManager.WorkingDatabase;
            using (Transaction tr = AutoCADApplicationManager.StartTransaction())
            {
                TextStyleTable textStylePT = (TextStyleTable)tr.GetObject(db.TextStyleTableId, OpenMode.ForRead);
                if (textStylePT.Has(styleName))
                {
                    textStyleId = textStylePT[styleName];
                    TextStyleTableRecord textStyleR = (TextStyleTableRecord)tr.GetObject(textStyleId, OpenMode.ForRead);
                    // The erased check mirrors the other style getters so erased records give the
                    // same -1 as missing ones.
                    if (!textStyleR.IsErased) val = textStyleR.ObliquingAngle;
                    else val = -1;
                }
                else
                {
                    val = -1;
                }
                tr.Commit();
                tr.Dispose();
            }
            return val;
        }
        /// <summary>
        /// 取得字型寬度比例
        /// </summary>
        /// <param name="styleName"></param>
        /// <returns></returns>
        public static double GetTextStyleWidthFactor(string styleName)
        {
            // Same lookup again; the width factor is read from the record's XScale property, and
            // -1 marks an unknown or erased style.
            double val = -1;
            ObjectId textStyleId = ObjectId.Null;
            Database db = AutoCADApplicationManager.WorkingDatabase;
            using (Transaction tr = AutoCADApplicationManager.StartTransaction())
            {
                TextStyleTable textStylePT = (TextStyleTable)tr.GetObject(db.TextStyleTableId, OpenMode.ForRead);
                if (textStylePT.Has(styleName))
                {
                    textStyleId = textStylePT[styleName];
                    TextStyleTableRecord textStyleR = (TextStyleTableRecord)tr.GetObject(textStyleId, OpenMode.ForRead);
                    // XScale is the property that holds the style's width factor, so 1.0 means
                    // normal width and 0.8 narrower text.
                    if (!textStyleR.IsErased) val = textStyleR.XScale;
                    else val = -1;
                }
                else
                {
                    val = -1;
                }
                tr.Commit();
                tr.Dispose();
            }
            return val;
        }
        /// <summary>
        /// 以顏色代碼取得顏色 ID
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static Color GetColorId(Int16 color)
        {
            // Builds a Color from an AutoCAD Color Index number rather than returning any object
            // id; the index is passed through without a range check here.
            return Color.FromColorIndex(ColorMethod.ByAci, color);
        }
        /// <summary>
        /// 讀取全域設定檔 Global
        /// </summary>
        /// <returns></returns>
        public static Autodesk.AutoCAD.ApplicationServices.IConfigurationSection RegistryGlobal(string subsection)
        {
            // Opens the current user's global configuration section and returns either the root or
            // a named subsection: an empty name returns the root, an existing subsection is
            // opened, and a missing one is created on the spot, so callers get a section they can
            // read and write.
            Autodesk.AutoCAD.ApplicationServices.UserConfigurationManager mgr = Application.UserConfigurationManager;
            Autodesk.AutoCAD.ApplicationServices.IConfigurationSection section = mgr.OpenGlobalSection();
            // Only the exact empty string selects the root; SetEnv and GetEnv always pass
            // SMDefaults.ProfleKeyName and so work inside that subsection.
            if (subsection == "") return section;
            else if(section.ContainsSubsection(subsection))
            {
                return section.OpenSubsection(subsection);
            }
            else
            {
                // Creating rather than failing lets first-time use of a new subsection work
                // without any setup step.
                return section.CreateSubsection(subsection);
            }
        }
        /// <summary>
        /// 設定環境變數
        /// </summary>
        /// <param name="key"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string SetEnv(string key, string val, string valid)
        {            
            // Reads the stored value for key with val as the default, then decides whether to keep
            // it. valid is a rule string: a single space keeps any non-empty stored value; any
            // other non-empty string keeps it only when it occurs inside valid, which is a
            // substring test; an empty valid never keeps it. Otherwise val is written and
            // returned. Example: valid "Y,N" with stored "N" returns "N"; stored "X" writes and
            // returns val.
            string returnVal;
            Autodesk.AutoCAD.ApplicationServices.IConfigurationSection RG = RegistryGlobal(SMDefaults.ProfleKeyName);

            // Null inputs become empty strings so the comparisons below and the default handed to
            // ReadProperty never see null.
            if (val == null) { val = ""; }
            if (valid == null) { valid = ""; }
            // ReadProperty returns the default when key is absent, so a missing key with valid " "
            // and a non-empty val returns val without writing it.
            Object o = RG.ReadProperty(key, val);
            // A stored non-string value is converted with ToString so the caller gets text either
            // way.
            if (o is String)
            {
                returnVal = (String)o;
            }
            else
            {
                returnVal = o.ToString();
            }
            // The single-space rule is checked before the list rule because " " is also non-empty
            // and would otherwise be treated as a one-character list.
            if (" " == valid && "" != returnVal) return returnVal;
            else if ("" != valid && "" != returnVal && valid.Contains(returnVal)) return returnVal;

            // Reached when no rule accepted the stored value; the default is persisted so later
            // reads through GetEnv see it.
            RG.WriteProperty(key, val);
            return val;
        }
        /// <summary>
        /// 取得環境變數
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetEnv(string key)
        {
            Autodesk.AutoCAD.ApplicationServices.IConfigurationSection RG = RegistryGlobal(SMDefaults.ProfleKeyName);
            // Contains is checked first so a missing key yields an empty string; SetEnv is the
            // matching writer in the same subsection.
            Boolean ck = RG.Contains(key);
            if(!ck) return "";
            // The default passed here is not reached in practice, since absent keys already
            // returned above.
            Object o = RG.ReadProperty(key, "");
            if (o is String) return o as String;
            else return o.ToString();
        }
        /// <summary>
        /// 設定圖面設定參數
        /// </summary>
        /// <param name="key">欄位</param>
        /// <param name="val">值</param>
        public static void SetDwg(string key, string val)
        {
            // Stores one string under key in this add-in's dictionary inside the named objects
            // dictionary of the working database, creating the dictionary and the Xrecord as
            // needed and replacing any earlier value under that key. Each SetDwg overload repeats
            // this create-or-replace pattern; only the ResultBuffer contents differ.
            Database DwgDb = AutoCADApplicationManager.WorkingDatabase;
            using (Transaction TR = AutoCADApplicationManager.StartTransaction())
            {
                // Opened for read first; it is upgraded to write only in the branch that must add
                // the missing dictionary.
                DBDictionary NodInDwg = (DBDictionary)TR.GetObject(DwgDb.NamedObjectsDictionaryId, OpenMode.ForRead);                
                DBDictionary PrfDic;
                try
                {
                    // GetAt throws when the entry is absent, and that exception is the signal to
                    // create the dictionary in the catch below.
                    PrfDic = (DBDictionary)TR.GetObject(NodInDwg.GetAt(SMDefaults.DictioaryKeyName), OpenMode.ForWrite);
                }
                catch
                {
                    // UpgradeOpen is required before SetAt because the named objects dictionary
                    // was opened read-only above.
                    NodInDwg.UpgradeOpen();
                    PrfDic = new DBDictionary();
                    NodInDwg.SetAt(SMDefaults.DictioaryKeyName, PrfDic);
                    // A new object is registered with the transaction after being added to its
                    // owner so the transaction manages and closes it at commit.
                    TR.AddNewlyCreatedDBObject(PrfDic, true);
                }
                Xrecord xRec;
                try
                {
                    // An existing Xrecord is opened for write so its Data can be replaced in
                    // place, keeping the same object under the key.
                    xRec = (Xrecord)TR.GetObject(PrfDic.GetAt(key), OpenMode.ForWrite);
                    // Group code 1 is the text code (DxfCode.Text), so the value is stored as one
                    // text entry that GetDwg(key, string) reads back as DR[0].
                    xRec.Data = new ResultBuffer(new TypedValue(1, val));
                }
                catch
                {
                    // Reached when GetAt finds no entry for key or anything in the try throws; a
                    // new Xrecord is made and added under key.
                    xRec = new Xrecord();
                    xRec.Data = new ResultBuffer(new TypedValue(1, val));
                    PrfDic.SetAt(key, xRec);
                    TR.AddNewlyCreatedDBObject(xRec, true);
                }
                TR.Commit();
            }
        }
        /// <summary>
        /// 設定圖面設定參數
        /// </summary>
        /// <param name="key">欄位</param>
        /// <param name="val">值</param>
        public static void SetDwg(string key, List<string> val)
        {
            // Stores a list of strings as one Xrecord whose ResultBuffer holds one text entry per
            // element, in list order; an empty list stores a buffer with no entries. GetDwg(key,
            // List<string>) reads the entries back in the same order.
            Database DwgDb = AutoCADApplicationManager.WorkingDatabase;
            using (Transaction TR = AutoCADApplicationManager.StartTransaction())
            {
                DBDictionary NodInDwg = (DBDictionary)TR.GetObject(DwgDb.NamedObjectsDictionaryId, OpenMode.ForRead);
                DBDictionary PrfDic;
                try
                {
                    PrfDic = (DBDictionary)TR.GetObject(NodInDwg.GetAt(SMDefaults.DictioaryKeyName), OpenMode.ForWrite);
                }
                catch
                {
                    NodInDwg.UpgradeOpen();
                    PrfDic = new DBDictionary();
                    NodInDwg.SetAt(SMDefaults.DictioaryKeyName, PrfDic);
                    TR.AddNewlyCreatedDBObject(PrfDic, true);
                }
                Xrecord xRec;
                int sLength = val.Count;
                ResultBuffer prfArr;
                string prfArrStr;
                try
                {
                    xRec = (Xrecord)TR.GetObject(PrfDic.GetAt(key), OpenMode.ForWrite);
                    prfArr = new ResultBuffer();
                    // A fresh buffer replaces the record's whole Data, so entries from a longer
                    // earlier list do not remain.
                    foreach (string arrStr in val)
                    {
                        prfArrStr = arrStr;
                        prfArr.Add(new TypedValue((int)DxfCode.Text, prfArrStr));
                    }                    
                    // Assigning Data replaces the record contents in one step, including any value
                    // of another type stored under this key before.
                    xRec.Data = prfArr;
                }
                catch
                {
                    xRec = new Xrecord();
                    prfArr = new ResultBuffer();
                    foreach (string arrStr in val)
                    {
                        prfArrStr = arrStr;
                        prfArr.Add(new TypedValue((int)DxfCode.Text, prfArrStr));
                    }
                    xRec.Data = prfArr;
                    // The new record goes under key in the add-in dictionary, then is registered
                    // with the transaction.
                    PrfDic.SetAt(key, xRec);
                    TR.AddNewlyCreatedDBObject(xRec, true);
                }
                TR.Commit();
            }
        }
        /// <summary>
        /// 設定圖面設定參數 文字樣式
        /// </summary>
        /// <param name="key"></param>
        /// <param name="val"></param>
        public static void SetDwg(string key, SMText.TextStyle val)
        {
            // Stores a text style description as five ordered entries: Name and Font as text, then
            // Height, WidthFactor and ObliqueAngle as reals. GetDwg(key) recognises a record by
            // its length of five and reads the entries back in exactly this order, so reordering
            // or adding entries here must be mirrored there.
            Database DwgDb = AutoCADApplicationManager.WorkingDatabase;
            using (Transaction TR = AutoCADApplicationManager.StartTransaction())
            {
                DBDictionary NodInDwg = (DBDictionary)TR.GetObject(DwgDb.NamedObjectsDictionaryId, OpenMode.ForRead);
                DBDictionary PrfDic;
                try
                {
                    PrfDic = (DBDictionary)TR.GetObject(NodInDwg.GetAt(SMDefaults.DictioaryKeyName), OpenMode.ForWrite);
                }
                catch
                {
                    NodInDwg.UpgradeOpen();
                    PrfDic = new DBDictionary();
                    NodInDwg.SetAt(SMDefaults.DictioaryKeyName, PrfDic);
                    TR.AddNewlyCreatedDBObject(PrfDic, true);
                }
                Xrecord xRec;
                ResultBuffer prfVal;
                try
                {
                    xRec = (Xrecord)TR.GetObject(PrfDic.GetAt(key), OpenMode.ForWrite);
                    prfVal = new ResultBuffer();
                    // Entry order is the contract with GetDwg(key): index 0 Name, 1 Font, 2
                    // Height, 3 WidthFactor, 4 ObliqueAngle.
                    prfVal.Add(new TypedValue((int)DxfCode.Text, val.Name));
                    prfVal.Add(new TypedValue((int)DxfCode.Text, val.Font));
                    // Real entries come back as boxed doubles, which is what the double casts in
                    // GetDwg(key) expect.
                    prfVal.Add(new TypedValue((int)DxfCode.Real, val.Height));
                    prfVal.Add(new TypedValue((int)DxfCode.Real, val.WidthFactor));
                    prfVal.Add(new TypedValue((int)DxfCode.Real, val.ObliqueAngle));
                    xRec.Data = prfVal;
                }
                catch
                {
                    xRec = new Xrecord();
                    prfVal = new ResultBuffer();
                    prfVal.Add(new TypedValue((int)DxfCode.Text, val.Name));
                    prfVal.Add(new TypedValue((int)DxfCode.Text, val.Font));
                    prfVal.Add(new TypedValue((int)DxfCode.Real, val.Height));
                    prfVal.Add(new TypedValue((int)DxfCode.Real, val.WidthFactor));
                    prfVal.Add(new TypedValue((int)DxfCode.Real, val.ObliqueAngle));
                    xRec.Data = prfVal;
                    PrfDic.SetAt(key, xRec);
                    TR.AddNewlyCreatedDBObject(xRec, true);
                }
                TR.Commit();
            }
        }
        /// <summary>
        /// 設定圖面設定參數
        /// </summary>
        /// <param name="key">欄位</param>
        /// <param name="val">值</param>
        public static void SetDwg(string key, double val)
        {
            // Stores one real value (DxfCode.Real); GetDwg(key, double) unboxes DR[0] as double,
            // so a value stored by the int overload would not unbox there and would produce the
            // caller's default instead.
            Database DwgDb = AutoCADApplicationManager.WorkingDatabase;
            using (Transaction TR = AutoCADApplicationManager.StartTransaction())
            {
                DBDictionary NodInDwg = (DBDictionary)TR.GetObject(DwgDb.NamedObjectsDictionaryId, OpenMode.ForRead);
                DBDictionary PrfDic;
                try
                {
                    PrfDic = (DBDictionary)TR.GetObject(NodInDwg.GetAt(SMDefaults.DictioaryKeyName), OpenMode.ForWrite);
                }
                catch
                {
                    NodInDwg.UpgradeOpen();
                    PrfDic = new DBDictionary();
                    NodInDwg.SetAt(SMDefaults.DictioaryKeyName, PrfDic);
                    TR.AddNewlyCreatedDBObject(PrfDic, true);
                }
                Xrecord xRec;
                try
                {
                    xRec = (Xrecord)TR.GetObject(PrfDic.GetAt(key), OpenMode.ForWrite);
                    // The single-entry buffer also makes GetDwg(key) return this value as a boxed
                    // double.
                    xRec.Data = new ResultBuffer(new TypedValue((int)DxfCode.Real, val));

                }
                catch
                {
                    xRec = new Xrecord();
                    xRec.Data = new ResultBuffer(new TypedValue((int)DxfCode.Real, val));
                    PrfDic.SetAt(key, xRec);
                    TR.AddNewlyCreatedDBObject(xRec, true);
                }
                TR.Commit();
            }
        }
        /// <summary>
        /// 設定圖面設定參數
        /// </summary>
        /// <param name="key">欄位</param>
        /// <param name="val">值</param>
        public static void SetDwg(string key, int val)
        {
            // Stores one 32-bit integer (DxfCode.Int32) that GetDwg(key, int) unboxes as int.
            Database DwgDb = AutoCADApplicationManager.WorkingDatabase;
            using (Transaction TR = AutoCADApplicationManager.StartTransaction())
            {
                DBDictionary NodInDwg = (DBDictionary)TR.GetObject(DwgDb.NamedObjectsDictionaryId, OpenMode.ForRead);
                DBDictionary PrfDic;
                try
                {
                    PrfDic = (DBDictionary)TR.GetObject(NodInDwg.GetAt(SMDefaults.DictioaryKeyName), OpenMode.ForWrite);
                }
                catch
                {
                    NodInDwg.UpgradeOpen();
                    PrfDic = new DBDictionary();
                    NodInDwg.SetAt(SMDefaults.DictioaryKeyName, PrfDic);
                    TR.AddNewlyCreatedDBObject(PrfDic, true);
                }
                Xrecord xRec;
                try
                {
                    xRec = (Xrecord)TR.GetObject(PrfDic.GetAt(key), OpenMode.ForWrite);
                    // A one-entry buffer, so GetDwg(key) also returns it directly as a boxed int.
                    xRec.Data = new ResultBuffer(new TypedValue((int)DxfCode.Int32, val));
                }
                catch
                {
                    xRec = new Xrecord();
                    xRec.Data = new ResultBuffer(new TypedValue((int)DxfCode.Int32, val));
                    PrfDic.SetAt(key, xRec);
                    TR.AddNewlyCreatedDBObject(xRec, true);
                }
                TR.Commit();
            }
        }
        /// <summary>
        /// 設定圖面設定參數
        /// </summary>
        /// <param name="key">欄位</param>
        /// <param name="val">值</param>
        public static void SetDwg(string key, bool val)
        {
            // Stores the flag under DxfCode.Bool; GetDwg(key, bool) unboxes the stored value as a
            // short and treats 1 as true, falling back to the caller's default if that unboxing
            // fails.
            Database DwgDb = AutoCADApplicationManager.WorkingDatabase;
            using (Transaction TR = AutoCADApplicationManager.StartTransaction())
            {
                DBDictionary NodInDwg = (DBDictionary)TR.GetObject(DwgDb.NamedObjectsDictionaryId, OpenMode.ForRead);
                DBDictionary PrfDic;
                try
                {
                    PrfDic = (DBDictionary)TR.GetObject(NodInDwg.GetAt(SMDefaults.DictioaryKeyName), OpenMode.ForWrite);
                }
                catch
                {
                    NodInDwg.UpgradeOpen();
                    PrfDic = new DBDictionary();
                    NodInDwg.SetAt(SMDefaults.DictioaryKeyName, PrfDic);
                    TR.AddNewlyCreatedDBObject(PrfDic, true);
                }
                Xrecord xRec;
                try
                {
                    xRec = (Xrecord)TR.GetObject(PrfDic.GetAt(key), OpenMode.ForWrite);
                    xRec.Data = new ResultBuffer(new TypedValue((int)DxfCode.Bool, val));
                }
                catch
                {
                    xRec = new Xrecord();
                    xRec.Data = new ResultBuffer(new TypedValue((int)DxfCode.Bool, val));
                    PrfDic.SetAt(key, xRec);
                    TR.AddNewlyCreatedDBObject(xRec, true);
                }
                TR.Commit();
            }
        }
        /// <summary>
        /// 讀取圖面設定參數
        /// </summary>
        /// <param name="key">欄位</param>
        /// <returns>值.如果無讀取,則回傳null</returns>
        public static object GetDwg(string key)
        {
            // Reads a stored value without a type hint: a one-entry record returns that entry's
            // boxed value, a five-entry record is rebuilt as an SMText.TextStyle, and any other
            // length, a missing dictionary or key, or a failed cast returns null.
            object val=null;
            SMText.TextStyle Txtemp = new SMText.TextStyle();
            Database DwgDb = AutoCADApplicationManager.WorkingDatabase;
            using (Transaction TR = AutoCADApplicationManager.StartTransaction())
            {
                DBDictionary NodInDwg = (DBDictionary)TR.GetObject(DwgDb.NamedObjectsDictionaryId, OpenMode.ForRead);
                try
                {
                    // Opened read-only; if the add-in dictionary does not exist, GetAt throws and
                    // the empty catch leaves the result null.
                    DBDictionary PrfDic = (DBDictionary)TR.GetObject(NodInDwg.GetAt(SMDefaults.DictioaryKeyName), OpenMode.ForRead);
                    Xrecord xRec = (Xrecord)TR.GetObject(PrfDic.GetAt(key), OpenMode.ForRead);
                    // AsArray copies the buffer's entries into an array so they can be indexed by
                    // position.
                    TypedValue[] DR = xRec.Data.AsArray();
                    // Length alone picks the shape: one entry means any single-valued SetDwg
                    // overload, five entries are assumed to be a text style; a stored list of
                    // exactly five strings fails the first double cast and leaves the result null.
                    if (DR.Length == 1) val = DR[0].Value;
                    else if (DR.Length == 5)
                    {
                        Txtemp.Name = (string)DR[0].Value;
                        Txtemp.Font = (string)DR[1].Value;
                        Txtemp.Height = (double)DR[2].Value;
                        Txtemp.WidthFactor = (double)DR[3].Value;
                        Txtemp.ObliqueAngle = (double)DR[4].Value;
                        // The TextStyle is assigned only after all five casts succeed, so a partly
                        // read record never reaches the caller.
                        val = Txtemp;
                    }
                }
                catch
                {
                }
                finally
                {
                    // Commit runs in finally so the read-only transaction ends the same way
                    // whether or not the lookup threw.
                    TR.Commit();
                }
            }
            return val;
        }
        /// <summary>
        /// 讀取圖面設定參數
        /// </summary>
        /// <param name="key">欄位</param>
        /// <param name="val">預設值,讀不到回傳此值</param>
        /// <returns>值</returns>
        public static string GetDwg(string key, string val)
        {
            //預設
            string rVal = val;
            // Returns the stored text for key, or val when the dictionary, key or a text first
            // entry is missing.
            Database DwgDb = AutoCADApplicationManager.WorkingDatabase;
            using (Transaction TR = AutoCADApplicationManager.StartTransaction())
            {
                DBDictionary NodInDwg = (DBDictionary)TR.GetObject(DwgDb.NamedObjectsDictionaryId, OpenMode.ForRead);
                try
                {
                    DBDictionary PrfDic = (DBDictionary)TR.GetObject(NodInDwg.GetAt(SMDefaults.DictioaryKeyName), OpenMode.ForRead);
                    Xrecord xRec = (Xrecord)TR.GetObject(PrfDic.GetAt(key), OpenMode.ForRead);
                    TypedValue[] DR = xRec.Data.AsArray();
                    // Only the first entry is used, so a stored list returns its first element; a
                    // non-string first entry makes the cast throw and the default is kept.
                    rVal = (string)DR[0].Value;
                }
                catch
                {
                }
                // Commit ends the read-only transaction on both the success and the
                // swallowed-failure path.
                TR.Commit();
            }
            return rVal;
        }
        /// <summary>
        /// 讀取圖面設定參數
        /// </summary>
        /// <param name="key">欄位</param>
        /// <param name="val">預設值,讀不到回傳此值</param>
        /// <returns>值</returns>
        public static List<string> GetDwg(string key, List<string> val)
        {
            // Returns a new list with every stored entry, or the caller's own val instance when
            // reading fails.
            Database DwgDb = AutoCADApplicationManager.WorkingDatabase;
            List<string> rVal = new List<string>();
            using (Transaction TR = AutoCADApplicationManager.StartTransaction())
            {
                DBDictionary NodInDwg = (DBDictionary)TR.GetObject(DwgDb.NamedObjectsDictionaryId, OpenMode.ForRead);
                try
                {
                    DBDictionary PrfDic = (DBDictionary)TR.GetObject(NodInDwg.GetAt(SMDefaults.DictioaryKeyName), OpenMode.ForRead);
                    Xrecord xRec = (Xrecord)TR.GetObject(PrfDic.GetAt(key), OpenMode.ForRead);
                    TypedValue[] DR = xRec.Data.AsArray();

                    // Each entry must be text; the first non-string entry throws, the partly
                    // filled list is dropped and the caller's val is returned unchanged.
                    foreach (TypedValue TR_V in DR)
                    {
                        string Tempstr = (string)TR_V.Value;
                        rVal.Add(Tempstr);
                    }
                }
                catch
                {
                    // Commit before the early return; the using block disposes the transaction
                    // afterwards either way.
                    TR.Commit();
                    return val;
                }
                TR.Commit();
            }
            return rVal;
        }
        /// <summary>
        /// 讀取圖面設定參數
        /// </summary>
        /// <param name="key">欄位</param>
        /// <param name="val">預設值,讀不到回傳此值</param>
        /// <returns>值</returns>
        public static double GetDwg(string key, double val)
        {
            //預設
            double rVal = val;
            Database DwgDb = AutoCADApplicationManager.WorkingDatabase;
            using (Transaction TR = AutoCADApplicationManager.StartTransaction())
            {
                DBDictionary NodInDwg = (DBDictionary)TR.GetObject(DwgDb.NamedObjectsDictionaryId, OpenMode.ForRead);
                try
                {
                    DBDictionary PrfDic = (DBDictionary)TR.GetObject(NodInDwg.GetAt(SMDefaults.DictioaryKeyName), OpenMode.ForRead);
                    Xrecord xRec = (Xrecord)TR.GetObject(PrfDic.GetAt(key), OpenMode.ForRead);
                    TypedValue[] DR = xRec.Data.AsArray();
                    // An entry stored as an int or as text fails this unboxing and leaves the
                    // default in place.
                    rVal = (double)DR[0].Value;
                }
                catch
                {
                }
                TR.Commit();
            }
            return rVal;
        }
        /// <summary>
        /// 讀取圖面設定參數
        /// </summary>
        /// <param name="key">欄位</param>
        /// <param name="val">預設值,讀不到回傳此值</param>
        /// <returns>值</returns>
        public static int GetDwg(string key, int val)
        {
            //預設
            int rVal = val;
            Database DwgDb = AutoCADApplicationManager.WorkingDatabase;
            using (Transaction TR = AutoCADApplicationManager.StartTransaction())
            {
                DBDictionary NodInDwg = (DBDictionary)TR.GetObject(DwgDb.NamedObjectsDictionaryId, OpenMode.ForRead);
                try
                {
                    DBDictionary PrfDic = (DBDictionary)TR.GetObject(NodInDwg.GetAt(SMDefaults.DictioaryKeyName), OpenMode.ForRead);
                    Xrecord xRec = (Xrecord)TR.GetObject(PrfDic.GetAt(key), OpenMode.ForRead);
                    TypedValue[] DR = xRec.Data.AsArray();
                    // Only values written by the int overload unbox as int; a stored double or
                    // bool falls back to the default.
                    rVal = (int)DR[0].Value;
                }
                catch
                {
                }
                TR.Commit();
            }
            return rVal;
        }
        /// <summary>
        /// 讀取圖面設定參數
        /// </summary>
        /// <param name="key">欄位</param>
        /// <param name="val">預設值,讀不到回傳此值</param>
        /// <returns>值</returns>
        public static bool GetDwg(string key, bool val)
        {
            //預設
            bool rVal = val;
            Database DwgDb = AutoCADApplicationManager.WorkingDatabase;
            using (Transaction TR = AutoCADApplicationManager.StartTransaction())
            {
                DBDictionary NodInDwg = (DBDictionary)TR.GetObject(DwgDb.NamedObjectsDictionaryId, OpenMode.ForRead);
                try
                {
                    DBDictionary PrfDic = (DBDictionary)TR.GetObject(NodInDwg.GetAt(SMDefaults.DictioaryKeyName), OpenMode.ForRead);
                    // The inner try lets a missing key or a failed unboxing fall back to the
                    // default separately from the dictionary lookup; both catches end with rVal
                    // unchanged.
                    try
                    {
                        Xrecord xRec = (Xrecord)TR.GetObject(PrfDic.GetAt(key), OpenMode.ForRead);
                        TypedValue[] DR = xRec.Data.AsArray();
                        // Unboxing as short requires the stored boolean entry to come back as a
                        // 16-bit integer; any other boxed type throws and the default is kept.
                        short Tempval = (short)DR[0].Value;
                        // Only 1 counts as true; any other short value, such as 0, gives false.
                        if (Tempval == 1) rVal = true;
                        else rVal = false;
                    }
                    catch { }
                }
                catch
                {
                }
                // The transaction is committed on every path; nothing here writes to the database.
                TR.Commit();
            }
            return rVal;           
        }
        /// <summary>
        /// 尋找檔案
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string FindFile(string fileName)
        {
            // Asks AutoCAD to resolve fileName along its own search order and returns the resolved
            // path; unlike FindFileR it throws FileNotFoundException, carrying the name, when
            // nothing is found.
            StringBuilder result = new StringBuilder(maxResultLength);
            acedFindFile(fileName, result);
            // The buffer length is the success test, since the native status code is discarded.
            if (result.Length > 0)
            {
                return (result.ToString());
            }
            else
            {
                throw new FileNotFoundException("File not found in the current directory, the current drawing file directory, the AutoCAD search path, in the AutoCAD installation directory, or in the specified location (if it was specified).", fileName);
            }
        }
        /// <summary>
        /// 尋找檔案,./路徑為現在DWG所在目錄,找不到回傳空字串
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string FindFileR(string fileName)
        {
            // Only names containing ".\" are resolved against the active drawing's folder; that
            // folder becomes the process current directory before GetFullPath, and the change
            // remains after this call. Because "..\" also contains ".\", parent-relative names
            // take this branch too. Other names are checked as given, relative to whatever the
            // current directory already is.
            if (fileName.Contains(".\\"))
            {
                //獲得圖形檔名(包括其全路徑)
                string strFileName = Application.DocumentManager.MdiActiveDocument.Database.Filename;
                // GetFullPath resolves relative names against the process current directory, which
                // is why it is set to the drawing's folder first.
                Directory.SetCurrentDirectory(Path.GetDirectoryName(strFileName));
                fileName = Path.GetFullPath(fileName);
            }
            //檢查檔案是否存在
            if (!File.Exists(fileName)) return "";
            return fileName;
        }
        /// <summary>
        /// 取得相對路徑
        /// </summary>
        /// <param name="basePath"></param>
        /// <param name="relativeTo"></param>
        /// <returns></returns>
        public static string RelativePath(string basePath, string relativeTo)
        {
            // Builds the path to relativeTo as seen from the folder basePath, splitting both on
            // backslashes and comparing segments case-insensitively from the left. Example:
            // basePath C:\A\B\ and relativeTo C:\A\C\y.dwg share two segments; one "..\" climbs
            // out of B, then C\ and y.dwg follow, giving ..\C\y.dwg. When even the first segments,
            // usually the drives, differ, relativeTo is returned unchanged.
            string pat1 = basePath;     //overlay driving
            string[] strArray1 = pat1.Split('\\');

            string pat2 = relativeTo;    //work drawing
            string[] strArray2 = pat2.Split('\\');

            // Only the positions both arrays have are compared; n ends as the index of the last
            // matching segment, or -1 when the first segments already differ.
            int iLength = strArray1.Length < strArray2.Length ? strArray1.Length : strArray2.Length;

            int n = -1;

            for (int i = 0; i < iLength; i++)
            {
                // ToUpper on both sides makes the comparison ignore case, so c:\a and C:\A match.
                if (strArray1[i].ToUpper() == strArray2[i].ToUpper()) n = i;
                else
                {
                    break;
                }
            }
            // With no shared first segment there is no common root to climb to, so the original
            // absolute path is returned.
            if (n == -1)
            {
                return relativeTo;
            }
            else
            {
                StringBuilder path = new StringBuilder();

                // Each remaining non-empty basePath segment adds one "..\"; empty segments, such
                // as the one a trailing backslash leaves, are skipped, so C:\A\B\ and C:\A\B give
                // the same result.
                for (int i = n + 1; i < strArray1.Length; i++)
                {
                    if (strArray1[i].Length > 0) path.Append("..\\");
                }
                // relativeTo is itself the common prefix, for example C:\A against basePath
                // C:\A\B, so "." is appended after the "..\" parts, giving ..\. here; when nothing
                // had to be climbed, ".\" starts the path instead.
                if (n != -1 && n + 1 == strArray2.Length)
                {
                    path.Append(".");
                }
                else if (path.Length == 0)
                {
                    path.Append(".\\");
                }

                // Adds the unmatched folders of relativeTo, each with a trailing backslash; the
                // last segment is left for the step below so no backslash follows it. Example:
                // basePath C:\A\B\ and relativeTo C:\A\B\y.dwg give .\y.dwg.
                for (int i = n + 1; i < strArray2.Length - 1; i++)
                {
                    path.Append(strArray2[i] + "\\");
                }

                // Skipped when relativeTo ended at the common prefix, since "." already stands for
                // it.
                if (n != -1 && n + 1 != strArray2.Length)
                {
                    path.Append(strArray2[strArray2.Length - 1]);
                }
                return path.ToString();
            }
        }
        /// <summary>
        /// 檢測當前是否為圖紙空間
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public static bool IsPaperSpace(Autodesk.AutoCAD.DatabaseServices.Database db)
        {

            // TILEMODE on means the Model tab is current, which is model space.
            if (db.TileMode)
            {
                //模型空間
                return false;
            }
            else
            {
                // The editor comes from the active document, whatever db is passed in.
                Editor _editor = Application.DocumentManager.MdiActiveDocument.Editor;

                // On a layout the current viewport equals the layout's paper space viewport only
                // when no floating viewport is active; inside a floating viewport the user works
                // in model space, so false is returned.
                if (db.PaperSpaceVportId == _editor.CurrentViewportObjectId)
                {
                    //圖紙空間
                    return true;
                }
                else
                {
                    //模型空間
                    return false;
                }
            }
        }
        /// <summary>
        /// Gets the UCS matrix. Will get the current UCS matrix for the provided database
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public static Matrix3d GetUcsMatrix(Autodesk.AutoCAD.DatabaseServices.Database db)
        {
            // Reads the UCS stored in the database for the space IsPaperSpace reports, the PUCS
            // values for paper space and the UCS values otherwise, and builds the matrix that
            // carries points given in that UCS into world coordinates.
            Point3d origin;
            Vector3d xAxis, yAxis;

            if (SMTools.IsPaperSpace(db))
            {
                //圖紙空間
                origin = db.Pucsorg;
                xAxis = db.Pucsxdir;
                yAxis = db.Pucsydir;
            }
            else
            {
                //模型空間
                origin = db.Ucsorg;
                xAxis = db.Ucsxdir;
                yAxis = db.Ucsydir;
            }

            // The z axis is the cross product of the stored x and y axes, so it follows the
            // right-hand rule for that UCS.
            Vector3d zAxis = xAxis.CrossProduct(yAxis);
            // Maps the world origin and axes onto the UCS origin and axes; with UCS origin
            // (10,0,0) and x along world Y, the UCS point (1,0,0) becomes world (10,1,0).
            return Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, origin, xAxis, yAxis, zAxis);
        }
        /// <summary>
        /// Converts a point in the UCS to a point in the WCS
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public static Point3d UcsToWcs(Point3d pt)
        {
            // Uses HostApplicationServices.WorkingDatabase for the UCS values, while IsPaperSpace
            // inside GetUcsMatrix reads the viewport from the active document's editor.
            Matrix3d mat = GetUcsMatrix(HostApplicationServices.WorkingDatabase);
            return pt.TransformBy(mat);
        }
        /// <summary>
        /// 刪除 object
        /// </summary>
        /// <param name="objIdCol"></param>
        public static bool Erase(ObjectIdCollection objIdCol)
        {
            // Erases every id in one transaction, so the result is all or nothing: if any id fails
            // to open for write or to erase, the exception leaves the using block before Commit,
            // the transaction is discarded and nothing is erased. Returns true only after Commit;
            // an empty collection commits nothing and still returns true.
            Database acCurDb = AutoCADApplicationManager.WorkingDatabase;
            bool ck = false;
            try
            {
                using (Transaction acTran = AutoCADApplicationManager.StartTransaction())
                {
                    foreach (ObjectId objID in objIdCol)
                    {
                        // Opening for write is required before Erase; an id that is null or
                        // already erased throws here and aborts the whole batch.
                        DBObject dbOBJ = acTran.GetObject(objID, OpenMode.ForWrite); //開啟 object
                        dbOBJ.Erase();                                               //刪除 object
                        dbOBJ = null;
                    }
                    acTran.Commit();
                    ck = true;
                }
            }
            catch { }
            return ck;
        }
        /// <summary>
        /// 刪除 object
        /// </summary>
        /// <param name="objId"></param>
        public static bool Erase(ObjectId objId)
        {
            Database acCurDb = AutoCADApplicationManager.WorkingDatabase;
            bool ck = false;
            try
            {
                using (Transaction acTran = AutoCADApplicationManager.StartTransaction())
                {
                    // Opens the object for write and erases it; any failure, such as a null or
                    // already erased id, is swallowed and reported as false.
                    DBObject dbOBJ = acTran.GetObject(objId, OpenMode.ForWrite); //開啟 object
                    dbOBJ.Erase();                                               //刪除 object
                    dbOBJ = null;
                    acTran.Commit();
                    ck = true;
                }
            }
            catch { }
            return ck;
        }
        /// <summary>
        /// 刪除 object
        /// </summary>
        /// <param name="handle"></param>
        public static bool Erase(string handle)
        {
            Database acCurDb = AutoCADApplicationManager.WorkingDatabase;
            bool ck = false;
            try
            {
                using (Transaction acTran = AutoCADApplicationManager.StartTransaction())
                {
                    // The handle text is parsed as hexadecimal, so "2A" becomes 42; text that is
                    // not valid hex throws and the method returns false.
                    long hval = Convert.ToInt64(handle, 16);  //將 handle 轉換為 64-bit integer
                    Handle hdl = new Handle(hval);            //將 64-bit integer 轉換為 handle
                    // createIfNotFound is false, so a handle that is not in the database does not
                    // get a new placeholder id.
                    ObjectId oID = acCurDb.GetObjectId(false, hdl, 0);
                
                    // From here the handle case matches Erase(ObjectId): open for write, erase,
                    // commit, and any failure yields false.
                    DBObject dbOBJ = acTran.GetObject(oID, OpenMode.ForWrite); //開啟 object
                    dbOBJ.Erase();                                        //刪除 object
                    dbOBJ = null;
                    acTran.Commit();
                    ck = true;
                }
            }
            catch { }
            return ck;
        }
        /// <summary>
        /// 將 handle 轉換為 ObjectId
        /// </summary>
        /// <param name="handle"></param>
        /// <returns></returns>
        public static ObjectId HandleToObjectId(string handle)
        {
            Database acCurDb = AutoCADApplicationManager.WorkingDatabase;
            ObjectId oID = ObjectId.Null;
            try
            {
                // Converts hexadecimal handle text to the working database's ObjectId; an erased
                // object also yields ObjectId.Null, and when parsing or lookup throws the
                // exception is caught and the id stays Null. The transaction is not committed; no
                // object is opened or changed inside it.
                using (Transaction acTran = AutoCADApplicationManager.StartTransaction())
                {
                    long hval = Convert.ToInt64(handle, 16);   //將 handle 轉換為 64-bit integer
                    Handle hdl = new Handle(hval);             //將 64-bit integer 轉換為 handle
                    oID = acCurDb.GetObjectId(false, hdl, 0);
                    
                    // Checking IsErased lets callers treat a handle of a deleted object the same
                    // as an unknown one.
                    if (oID.IsErased)
                        oID = ObjectId.Null;
                }
            }
            catch(System.Exception es)
            {
                string test = es.Message;
            }
            return oID;
        }
        /// <summary>
        /// 旋轉物件
        /// </summary>
        /// <param name="objId"></param>
        /// <param name="iPt"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        public static bool Rotate(ObjectId objId, Point3d iPt, double angle)
        {
            Database acCurDb = AutoCADApplicationManager.WorkingDatabase;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            bool ck = false;
            try
            {
                using (Transaction acTran = AutoCADApplicationManager.StartTransaction())
                {
                    // Rotates about the axis through iPt parallel to the current UCS z axis, so in
                    // a rotated or tilted UCS the turn happens in that plane; angle is in radians,
                    // positive counterclockwise looking down that axis, and iPt is used as given,
                    // in world coordinates.
                    Matrix3d ucs = ed.CurrentUserCoordinateSystem;
                    CoordinateSystem3d curUCSs = ucs.CoordinateSystem3d;

                    DBObject dbOBJ = acTran.GetObject(objId, OpenMode.ForWrite); //開啟 object
                    // The cast throws for a non-entity object; the catch turns that, like any
                    // other failure, into false with no change.
                    Entity entOBJ = (Entity)dbOBJ;
                    entOBJ.TransformBy(Matrix3d.Rotation(angle, curUCSs.Zaxis, iPt));//UCS 旋轉使用 curUCSs.Zaxis, WCS 使用 Vector3d.ZAxis
                    acTran.Commit();
                    ck = true;
                }
            }
            catch { }
            return ck;
        }
        /// <summary>
        /// 移動 Object
        /// </summary>
        /// <param name="objId"></param>
        /// <param name="sPt"></param>
        /// <param name="ePt"></param>
        public static bool Move(ObjectId objId, Point3d sPt, Point3d ePt)
        {
            Database acCurDb = AutoCADApplicationManager.WorkingDatabase;
            bool ck = false;
            try
            {
                using (Transaction acTran = AutoCADApplicationManager.StartTransaction())
                {
                    DBObject dbOBJ = acTran.GetObject(objId, OpenMode.ForWrite); //開啟 object
                    // The displacement is the vector from sPt to ePt: sPt (1,1,0) and ePt (4,5,0)
                    // move the entity by (3,4,0).
                    Vector3d offset = (ePt - sPt);
                    Matrix3d trans = Matrix3d.Displacement(offset);
                    // The cast throws for objects that are not entities, which sends control to
                    // the catch with nothing committed.
                    Entity entOBJ = (Entity)dbOBJ;
                    entOBJ.TransformBy(trans);
                    acTran.Commit();
                    ck = true;
                }
            }
            catch
            {
                // Failures are reported on the command line as well as through the false result.
                EditorUtils.Write("\nError: Moving the object. ");
            }
            return ck;
        }
        #region 工具
        /// <summary>
        /// 更新 detail command line
        /// </summary>
        /// <param name="prompt"></param>
        static string processCycleText = "|";
        /// <summary>
        /// Advances the shared spinner character and writes it after prompt, so repeated calls show
        /// a / - \ | cycle; processCycleText starts at "|", so the first call shows "/".
        /// LoadCycleError advances the same field, so mixing the two keeps one continuous sequence.
        /// </summary>
        public static void LoadCycle(string prompt)
        {
            // Any value outside the four spinner characters resets to "\".
            if (processCycleText == "\\")  processCycleText = "|";
            else if (processCycleText == "|")  processCycleText = "/";
            else if (processCycleText == "/")  processCycleText = "-";
            else if (processCycleText == "-")  processCycleText = "\\";
            else                               processCycleText = "\\";
            // The prompt is written each time with the new character appended.
            EditorUtils.Write(prompt + processCycleText);
        }
        /// <summary>
        /// 更新 detail command line string
        /// </summary>
        /// <param name="prompt"></param>
        public static string LoadCycleError(string prompt)
        {
            // Same step as LoadCycle, but the text is returned instead of written, so the caller
            // decides where it appears.
            if (processCycleText == "\\") processCycleText = "|";
            else if (processCycleText == "|") processCycleText = "/";
            else if (processCycleText == "/") processCycleText = "-";
            else if (processCycleText == "-") processCycleText = "\\";
            else processCycleText = "\\";
            return prompt + processCycleText;
        }
        /// <summary>
        /// 更新標籤
        /// </summary>
        public static void PrtLt()
        {
            // Runs only when the per-user setting Modemacro:Enable is exactly "1"; then it
            // rebuilds MODEMACRO from the drawing's LayerType setting, read with default 1.
            if ("1" == GetEnv("Modemacro:Enable"))
            {
                // The int overload of GetDwg is used, so a LayerType stored by another overload
                // falls back to 1.
                int Cval = GetDwg("LayerType", 1) ;
                string Tstr = "**PROP**";
                string SC = Application.GetSystemVariable("MODEMACRO") as String;
                string Rstr = "";
                string rEnd = "";
                // 1, 2 and 3 choose the three labels; any other number keeps the initial
                // "**PROP**".
                if (Cval == 1) Tstr = "**PROP**";
                else if (Cval == 2) Tstr = "*EXIST**";
                else if (Cval == 3) Tstr = "**DEMO**";

                // Keeps the " Riffle Read Off" suffix only if the current status text already
                // contains it; everything else in MODEMACRO is replaced.
                if (SC.Contains(" Riffle Read Off")) Rstr = " Riffle Read Off";
                rEnd = Tstr + Rstr;
                // The status-line text becomes the label plus the optional suffix, for example
                // "*EXIST** Riffle Read Off" for type 2 when the suffix was present.
                Application.SetSystemVariable("MODEMACRO", rEnd);
            }  
        }
        #endregion
        #region C# 外掛網
        /// <summary>
        /// 取得現在ACAD視圖最後的 objectId
        /// </summary>
        public static ObjectId objectIdLast()
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = acDoc.Editor;

            // SelectLast yields the most recently created visible entity; only the first id is
            // returned, and ObjectId.Null when there is none or the selection fails.
            PromptSelectionResult psr = ed.SelectLast();
            if (psr.Status == PromptStatus.OK)
            {
                ObjectId[] objIds = psr.Value.GetObjectIds();
                return objIds[0];
            }
            else
            {
                return ObjectId.Null;
            }
        }
        /// <summary>
        /// 取得現在ACAD預先選取的objIds
        /// </summary>
        /// <returns></returns>
        public static ObjectId[] GetSelectImplied()
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = acDoc.Editor;

            // Returns the pickfirst selection; a non-OK status, such as nothing being selected,
            // gives an empty array rather than null, so callers can iterate the result directly.
            PromptSelectionResult psr = ed.SelectImplied();
            if (psr.Status == PromptStatus.OK)
            {
                return psr.Value.GetObjectIds();
            }
            else
            {
                return new ObjectId[] { };
            }
        }
        /// <summary>
        /// 取得現在ACAD最後選取的objIds PREVIOUS
        /// </summary>
        public static ObjectId[] GetSelectPrevious()
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = acDoc.Editor;

            // Returns the previous selection set, or an empty array when the status is not OK.
            PromptSelectionResult psr = ed.SelectPrevious();
            if (psr.Status == PromptStatus.OK)
            {
                return psr.Value.GetObjectIds();
            }
            else
            {
                return new ObjectId[] { };
            }
        }
        /// <summary>
        /// 取得現在ACAD最後一筆成立的objIds
        /// </summary>
        public static ObjectId[] GetSelectLast()
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = acDoc.Editor;

            // Same SelectLast call as objectIdLast, but the whole id array is returned, empty on
            // any non-OK status.
            PromptSelectionResult psr = ed.SelectLast();
            if (psr.Status == PromptStatus.OK)
            {
                ObjectId [] objIds = psr.Value.GetObjectIds();
                return objIds;
            }
            else
            {
                return new ObjectId[] { };
            }
        }
        /// <summary>
        ///     objId[] 轉換成 ObjectIdCollection 
        /// </summary>
        /// <param name="objIds"></param>
        /// <param name="objIdCol"></param>
        /// <returns></returns>
        public static ObjectIdCollection ObjectIDArrayToCollection(ObjectId[] objIds, ObjectIdCollection objIdCol)
        {
            // Appends into the caller's collection and returns that same instance, so the result
            // also holds whatever objIdCol contained before; ObjectId.Null entries are skipped.
            foreach (ObjectId id in objIds)
            {
                if (id != ObjectId.Null)
                {
                    objIdCol.Add(id);
                }
            }
            return objIdCol;
        }
        /// <summary>
        ///    Process SelectObject returned data
        /// </summary>
        /// <param name="enS"></param>
        /// <returns></returns>
        public static object[] InSide(PromptNestedEntityResult enS)
        {
            // Reduces a nested pick to simple geometry in a five-slot array. Slot 0 is "LINE" (1
            // and 2 endpoints), "ARC" (1 start angle, 2 end angle, 3 radius, 4 centre), "CIRCLE"
            // (1 angle from centre to the circle's start point, 3 radius, 4 centre) or "NOT" for a
            // failed pick, unsupported type or exception. Slots a branch does not set stay null,
            // and some branches set none. Picks inside block references are converted with the
            // pick's Transform into world coordinates.
            object[] RVal = new object[5];

            if (enS.Status == PromptStatus.OK)
            {
                using (Transaction tr = AutoCADApplicationManager.StartTransaction())
                {
                    try
                    {
                        string type = "";
                        bool sTrans = true;
                        // The picked point is used as the search point for the nearest-point
                        // lookups in the curve branches.
                        Point3d midPoint = enS.PickedPoint;
                        Matrix3d mt = enS.Transform;
                        // Containers are the block references enclosing the picked entity; a
                        // non-empty list means the entity's coordinates are block-local and must
                        // go through Transform.
                        ObjectId[] ids = enS.GetContainers();
                        ObjectId foundLineId = enS.ObjectId;
                        // openErased is true, so an erased object is still opened for reading.
                        DBObject Sobj = tr.GetObject(foundLineId, OpenMode.ForRead, true); ;
                        // Dispatch uses the exact runtime type name, so derived types do not fall
                        // into a base type's branch, and types from other assemblies can be
                        // matched without referencing them.
                        type = Sobj.GetType().Name;
                        if (0 < ids.Length)
                        {
                            sTrans = true;
                        }
                        else
                        {
                            sTrans = false;
                        }
                        if (type == "Arc")
                        {
                            Arc arc1 = Sobj as Arc;
                            double arcStAng = arc1.StartAngle;
                            double arcEdAng = arc1.EndAngle;
                            Point3d arcCen = arc1.Center;
                            double arcRad = arc1.Radius;
                            // Endpoints are rebuilt from centre, angles and radius with
                            // SMPoints.Polar so they can be transformed like ordinary points.
                            Point3d stPt1 = SMPoints.Polar(arcCen, arcStAng, arcRad);
                            Point3d edPt1 = SMPoints.Polar(arcCen, arcEdAng, arcRad);
                            if (sTrans)
                            {
                                stPt1 = stPt1.TransformBy(mt);
                                edPt1 = edPt1.TransformBy(mt);
                                arcCen = arcCen.TransformBy(mt);
                                double LenSt = arcCen.DistanceTo(stPt1);
                                double LenEd = arcCen.DistanceTo(edPt1);
                                // Equal distances from the transformed centre mean the block
                                // transform kept the arc circular; under unequal X and Y scaling
                                // the start and end can land at different distances, and then the
                                // arc is reported as NOT.
                                if (SMMath.smEqual(LenSt, LenEd, 0.0001))
                                {
                                    // Angles are measured again in world space because rotation or
                                    // mirroring by the block changes them.
                                    arcStAng = SMPoints.Angle(arcCen, stPt1);
                                    arcEdAng = SMPoints.Angle(arcCen, edPt1);
                                    RVal[0] = "ARC";
                                    RVal[1] = arcStAng;
                                    RVal[2] = arcEdAng;
                                    RVal[3] = arcRad;
                                    RVal[4] = arcCen;
                                }
                                else
                                {
                                    RVal[0] = "NOT";
                                }
                            }
                            else
                            {
                                RVal[0] = "ARC";
                                RVal[1] = arcStAng;
                                RVal[2] = arcEdAng;
                                RVal[3] = arcRad;
                                RVal[4] = arcCen;
                            }

                        }
                        else if (type == "Line")
                        {
                            // A line keeps its direction: slot 1 is the possibly transformed start
                            // point and slot 2 the end point.
                            Line Line1 = Sobj as Line;
                            RVal[0] = "LINE";
                            Point3d pn1 = Line1.StartPoint;
                            Point3d pn2 = Line1.EndPoint;
                            if (sTrans)
                            {
                                pn1 = pn1.TransformBy(mt);
                                pn2 = pn2.TransformBy(mt);
                            }
                            RVal[1] = pn1;
                            RVal[2] = pn2;

                        }
                        else if (type == "Circle")
                        {
                            Circle cir1 = Sobj as Circle;
                            RVal[0] = "CIRCLE";
                            Point3d cp1 = cir1.Center;
                            // The circle's start point fixes the angle reported in slot 1.
                            Point3d pn2 = cir1.StartPoint;
                            double Rad1 = cir1.Radius;
                            if (sTrans)
                            {
                                // The radius is scaled by the X scale of the first container only,
                                // while the centre and start point go through the full transform.
                                ObjectId insertId = (ObjectId)ids[0];
                                BlockReference inserRef = tr.GetObject(insertId, OpenMode.ForRead, true) as BlockReference;
                                Scale3d Sc1 = inserRef.ScaleFactors;
                                double sx1 = Sc1.X;
                                cp1 = cp1.TransformBy(mt);
                                pn2 = pn2.TransformBy(mt);
                                Rad1 = Rad1 * sx1;
                            }
                            // Slot 2 is left null for circles; slot 1 is where the start point
                            // lies as an angle from the centre.
                            double ang1 = SMPoints.Angle(cp1, pn2);
                            RVal[1] = ang1; 
                            RVal[3] = Rad1;
                            RVal[4] = cp1;
                        }
                        else if (type == "Polyline")
                        {
                            // For a lightweight polyline the segment under the pick is located
                            // first, then reported as a line or an arc depending on its bulge.
                            Polyline pl1 = Sobj as Polyline;
                            double par1 = 0.0;
                            if (sTrans)
                            {
                                // The nearest point and its parameter are found on a transformed
                                // clone so they match the world-space pick; polyline parameters
                                // are unchanged by the transform, so the original entity is
                                // queried with that parameter afterwards. The clone is never added
                                // to the database and is disposed right away.
                                Polyline transPl1 = (Polyline)pl1.Clone();
                                transPl1.TransformBy(mt);
                                midPoint = transPl1.GetClosestPointTo(midPoint, false);
                                par1 = transPl1.GetParameterAtPoint(midPoint);
                                transPl1.Dispose();
                            }
                            else
                            {
                                midPoint = pl1.GetClosestPointTo(midPoint, false);
                                par1 = pl1.GetParameterAtPoint(midPoint);
                            }
                            // StartParam and EndParam bound the valid parameters and decide the
                            // wrap-around case below.
                            double st1 = pl1.StartParam;
                            double ed1 = pl1.EndParam;
                            Point3d pn1 = pl1.GetPointAtParameter(SMMath.Fix(par1, 0));
                            Point3d pn2 = new Point3d();
                            // Parameter n, from SMMath.Fix(par1, 0), and n+1 bound the picked
                            // segment; a pick exactly at EndParam pairs that point with the one at
                            // StartParam instead.
                            if (par1 < ed1)
                            {
                                pn2 = pl1.GetPointAtParameter(SMMath.Fix(par1, 0) + 1);
                            }
                            else
                            {
                                pn2 = pl1.GetPointAtParameter(st1);
                            }

                            if (sTrans)
                            {
                                // Points come from the untransformed polyline, so they are
                                // transformed here to match world coordinates.
                                pn1 = pn1.TransformBy(mt);
                                pn2 = pn2.TransformBy(mt);
                            }
                            // The bulge of segment n decides the shape: zero means straight,
                            // anything else an arc.
                            double bulge = pl1.GetBulgeAt((int)SMMath.Fix(par1, 0));
                            if (bulge == 0)
                            {
                                RVal[0] = "LINE";
                                RVal[1] = pn1;
                                RVal[2] = pn2;
                            }
                            else
                            {
                                RVal[0] = "ARC";
                                // smBulge2Arc derives the arc's radius and centre from the chord
                                // endpoints and the bulge.
                                SMMath.Bulge2Arc Val1 = SMMath.smBulge2Arc(pn1, pn2, bulge);
                                double arcRad = Val1.radius;
                                Point3d arcCen = Val1.radPnt;
                                // A positive bulge runs counterclockwise from pn1 to pn2, so the
                                // angles are taken in that order; a negative bulge runs clockwise,
                                // so the points are swapped and slot 1 to slot 2 is still a
                                // counterclockwise sweep.
                                if (0 < bulge)
                                {
                                    RVal[1] = SMPoints.Angle(arcCen, pn1);
                                    RVal[2] = SMPoints.Angle(arcCen, pn2);
                                }
                                else
                                {
                                    RVal[1] = SMPoints.Angle(arcCen, pn2);
                                    RVal[2] = SMPoints.Angle(arcCen, pn1);
                                }
                                RVal[3] = arcRad;
                                RVal[4] = arcCen;
                            }
                        }
                        else if (type == "Vertex2d")
                        {
                            // A nested pick on an old-style 2D polyline returns a vertex; the
                            // segment from that vertex to the next one is analysed.
                            Vertex2d Ver2 = Sobj as Vertex2d;
                            Point3d pn1 = Ver2.Position;
                            Point3d pn2 = new Point3d();
                            double bulge = Ver2.Bulge;
                            // Only simple vertices are handled; other vertex types give NOT.
                            if (Ver2.VertexType == Vertex2dType.SimpleVertex)//一般點 非彎線
                            {
                                ObjectId pl2ID = Sobj.OwnerId;
                                DBObject upobj = tr.GetObject(pl2ID, OpenMode.ForRead, true);
                                string type2 = upobj.GetType().Name;
                                Polyline2d pl2 = tr.GetObject(pl2ID, OpenMode.ForRead, true) as Polyline2d;
                                // Parameter and next-point lookups use the untransformed owner
                                // polyline, which shares the vertex's block-local space; only the
                                // resulting points are transformed.
                                double par1 = pl2.GetParameterAtPoint(pn1);
                                double st1 = pl2.StartParam;
                                double ed1 = pl2.EndParam;
                                if (par1 < ed1)
                                {
                                    pn2 = pl2.GetPointAtParameter(SMMath.Fix(par1, 0) + 1);
                                }
                                else
                                {
                                    pn2 = pl2.GetPointAtParameter(st1);
                                }

                                if (sTrans)
                                {
                                    pn1 = pn1.TransformBy(mt);
                                    pn2 = pn2.TransformBy(mt);
                                }
                                // The bulge stored on a vertex describes the segment that starts
                                // at it, so it pairs with pn1 to pn2.
                                if (bulge == 0)
                                {
                                    RVal[0] = "LINE";
                                    RVal[1] = pn1;
                                    RVal[2] = pn2;
                                }
                                else
                                {
                                    RVal[0] = "ARC";
                                    SMMath.Bulge2Arc Val1 = SMMath.smBulge2Arc(pn1, pn2, bulge);
                                    double arcRad = Val1.radius;
                                    Point3d arcCen = Val1.radPnt;
                                    if (0 < bulge)
                                    {
                                        RVal[1] = SMPoints.Angle(arcCen, pn1);
                                        RVal[2] = SMPoints.Angle(arcCen, pn2);
                                    }
                                    else
                                    {
                                        RVal[1] = SMPoints.Angle(arcCen, pn2);
                                        RVal[2] = SMPoints.Angle(arcCen, pn1);
                                    }
                                    RVal[3] = arcRad;
                                    RVal[4] = arcCen;
                                }
                            }
                            else
                            {
                                RVal[0] = "NOT";
                            }


                        }
                        else if (type == "PolylineVertex3d")
                        {
                            PolylineVertex3d Ver3 = Sobj as PolylineVertex3d;
                            Point3d pn1 = Ver3.Position;
                            Point3d pn2 = new Point3d();
                            // 3D polyline segments are straight, so a simple vertex yields LINE;
                            // any other vertex type leaves every slot null rather than NOT.
                            if (Ver3.VertexType == Vertex3dType.SimpleVertex)//一般點 非彎線
                            {
                                ObjectId pl2ID = Sobj.OwnerId;
                                DBObject upobj = tr.GetObject(pl2ID, OpenMode.ForRead, true);
                                string type2 = upobj.GetType().Name;
                                Polyline3d pl2 = tr.GetObject(pl2ID, OpenMode.ForRead, true) as Polyline3d;
                                // The owner 3D polyline supplies the parameter of the picked
                                // vertex and the position of the next one.
                                double par1 = pl2.GetParameterAtPoint(pn1);
                                double st1 = pl2.StartParam;
                                double ed1 = pl2.EndParam;

                                if (par1 < ed1)
                                {
                                    pn2 = pl2.GetPointAtParameter(SMMath.Fix(par1, 0) + 1);
                                }
                                else
                                {
                                    pn2 = pl2.GetPointAtParameter(st1);
                                }

                                if (sTrans)
                                {
                                    pn1 = pn1.TransformBy(mt);
                                    pn2 = pn2.TransformBy(mt);
                                }
                                RVal[0] = "LINE";
                                RVal[1] = pn1;
                                RVal[2] = pn2;
                            }
                        }
                        else if (type == "Leader")
                        {
                            Leader Led1 = Sobj as Leader;
                            // Only straight leaders are handled; a splined leader leaves every
                            // slot null.
                            if (!Led1.IsSplined)
                            {
                                double par1 = 0.0;
                                if (sTrans)
                                {
                                    // As with polylines, the nearest point and parameter come from
                                    // a transformed clone that is disposed right away.
                                    Leader transPl1 = (Leader)Led1.Clone();
                                    transPl1.TransformBy(mt);
                                    midPoint = transPl1.GetClosestPointTo(midPoint, false);
                                    par1 = transPl1.GetParameterAtPoint(midPoint);
                                    transPl1.Dispose();
                                }
                                else
                                {
                                    midPoint = Led1.GetClosestPointTo(midPoint, false);
                                    par1 = Led1.GetParameterAtPoint(midPoint);
                                }
                                double ed1 = Led1.EndParam;
                                // Vertices n and n+1 bound the picked leg of the leader.
                                Point3d pn1 = Led1.GetPointAtParameter(SMMath.Fix(par1, 0));
                                Point3d pn2 = Led1.GetPointAtParameter(SMMath.Fix(par1, 0) + 1);
                                if (sTrans)
                                {
                                    pn1 = pn1.TransformBy(mt);
                                    pn2 = pn2.TransformBy(mt);
                                }
                                RVal[0] = "LINE";
                                RVal[1] = pn1;
                                RVal[2] = pn2;
                            }

                        }
                        else if (type == "Alignment" || type == "FeatureLine" || type == "ParcelSegment")
                        {
                            // These three types are matched by name and handled through the Curve
                            // API: points at the start, middle and end of the picked unit
                            // parameter interval show whether the piece is straight or curved.
                            Curve SCr1 = Sobj as Curve;
                            double par1 = 0;
                            if (sTrans)
                            {
                                Curve transCr1 = (Curve)SCr1.Clone();//Curve
                                transCr1.TransformBy(mt);
                                midPoint = transCr1.GetClosestPointTo(midPoint, false);
                                par1 = transCr1.GetParameterAtPoint(midPoint);
                                transCr1.Dispose();
                            }
                            else
                            {
                                midPoint = SCr1.GetClosestPointTo(midPoint, false);
                                par1 = SCr1.GetParameterAtPoint(midPoint);
                            }
                            // The segment index passes through Convert.ToInt16, so it becomes a
                            // whole number that must fit in 16 bits; an out-of-range value throws
                            // and the pick is reported as NOT.
                            double ed1 = Convert.ToInt16(SMMath.Fix(par1, 0));

                            Point3d pn1 = SCr1.GetPointAtParameter(ed1);
                            // With an index of 3 the samples are at parameters 3, 3.5 and 4; all
                            // three are flattened to z = 0 before use.
                            Point3d pn3 = SCr1.GetPointAtParameter(ed1 + 0.5);
                            Point3d pn2 = pn2 = SCr1.GetPointAtParameter(ed1 + 1); ;
                            pn1 = SMPoints.XYZ2XY(pn1);
                            pn3 = SMPoints.XYZ2XY(pn3);
                            pn2 = SMPoints.XYZ2XY(pn2);
                            if (sTrans)
                            {
                                pn1 = pn1.TransformBy(mt);
                                pn3 = pn3.TransformBy(mt);
                                pn2 = pn2.TransformBy(mt);
                            }

                            double anga = SMPoints.Angle(pn1, pn3);
                            double angb = SMPoints.Angle(pn3, pn2);
                            // Equal directions first-to-middle and middle-to-last, within 0.0001,
                            // mean the three points are collinear and the piece is a line;
                            // otherwise the arc through the three points is fitted.
                            if (SMMath.smEqual(anga, angb, 0.0001))
                            {
                                RVal[0] = "LINE";
                                RVal[1] = pn1;

                                RVal[2] = pn2;
                            }
                            else
                            {
                                RVal[0] = "ARC";
                                // The fitted arc's start and end points replace pn1 and pn2, and
                                // the radius is measured from the centre to the new start point.
                                SMMath.Arc3Pnts ArcVal = SMMath.smArc3Pnts(pn1, pn3, pn2);
                                pn1 = ArcVal.stPnt;
                                pn2 = ArcVal.edPnt;
                                Point3d arcCen = ArcVal.radPnt;
                                double arcRad = pn1.DistanceTo(arcCen);
                                RVal[1] = SMPoints.Angle(arcCen, pn1);
                                RVal[2] = SMPoints.Angle(arcCen, pn2);
                                RVal[3] = arcRad;
                                RVal[4] = arcCen;
                            }

                        }
                        else
                        {
                            // Types with no branch are reported as NOT.
                            RVal[0] = "NOT";

                        }
                    }
                    catch
                    {
                        // Any exception in the branches above, such as a failed cast or parameter
                        // lookup, is reported as NOT.
                        RVal[0] = "NOT";
                    }
                    finally
                    {
                        // Commit runs in finally so the transaction ends on every path; the
                        // branches only read from the database.
                        tr.Commit();
                    }
                }
            }
            else
            {
                // A pick that did not end with OK status is reported as NOT without opening a
                // transaction.
                RVal[0] = "NOT";
            }
            return RVal;
        }
        /// <summary>
        /// 取得切線角度
        /// </summary>
        /// <param name="enS"></param>
        /// <param name="pnt">物件, Point3d 預設使用</param>
        /// <returns></returns>
        public static double InSideAng(PromptNestedEntityResult enS, object pnt)
        {
            // Returns the tangent direction at the pick, in world space, passed through
            // SMMath.LATR; -1000 marks a failed pick, an unsupported type, a non-simple vertex or
            // any exception. pnt overrides the picked point when it is a boxed Point3d; anything
            // else, null included, falls back to PickedPoint. Straight pieces give the
            // start-to-end direction; arcs give the angle from centre to the nearest point plus 90
            // degrees.
            double RVal = -1000;
            
            if (enS.Status == PromptStatus.OK)
            {
                using (Transaction tr = AutoCADApplicationManager.StartTransaction())
                {
                    try
                    {
                        string type = "";
                        bool sTrans = true;
                        Point3d midPoint = new Point3d();
                        try
                        {
                            // Unboxing fails for null or a non-Point3d object, and the catch uses
                            // the pick point instead.
                            midPoint = ((Point3d)pnt);
                        }
                        catch { 
                            midPoint = enS.PickedPoint;
                        }
                        Matrix3d mt = enS.Transform;
                        ObjectId[] ids = enS.GetContainers();
                        ObjectId foundLineId = enS.ObjectId;
                        DBObject Sobj = tr.GetObject(foundLineId, OpenMode.ForRead, true);
                        type = Sobj.GetType().Name;
                        if (0 < ids.Length)
                        {
                            sTrans = true;
                        }
                        else
                        {
                            sTrans = false;
                        }
                        // Arcs and circles share one branch because both are handled through the
                        // Curve API plus their centre.
                        if (type == "Arc" || type == "Circle")
                        {
                            Curve SCr1 = Sobj as Curve;
                            double par1 = 0.0;
                            Point3d cPt1 = new Point3d();
                            if (type == "Arc")
                            {
                                Arc Cr1 = Sobj as Arc;
                                cPt1 = Cr1.Center;
                            }
                            else if (type == "Circle")
                            {
                                Circle Cr1 = Sobj as Circle;
                                cPt1 = Cr1.Center;
                            }
                           
                            if (sTrans)
                            {
                                Curve transCr1 = (Curve)SCr1.Clone();//Curve
                                transCr1.TransformBy(mt);
                                midPoint = transCr1.GetClosestPointTo(midPoint, false);
                                par1 = transCr1.GetParameterAtPoint(midPoint);
                                transCr1.Dispose();
                                cPt1 = cPt1.TransformBy(mt);
                                // The tangent of a circle or arc is perpendicular to the radius:
                                // centre (0,0) and nearest point (1,0) give a radius angle of 0,
                                // so π/2 is passed to LATR. The centre is transformed too so it
                                // matches the world-space nearest point.
                                RVal = SMMath.LATR(SMPoints.Angle(cPt1, midPoint) + Math.PI / 2.0);
                            }
                            else
                            {
                                midPoint = SCr1.GetClosestPointTo(midPoint, false);
                                par1 = SCr1.GetParameterAtPoint(midPoint);


                                RVal = SMMath.LATR(SMPoints.Angle(cPt1, midPoint) + Math.PI / 2.0);
                            }
                        }
                        else if (type == "Line")
                        {
                            Line Line1 = Sobj as Line;
                           
                            Point3d pt1 = Line1.StartPoint;
                            Point3d pt2 = Line1.EndPoint;
                            if (sTrans)
                            {
                                pt1 = pt1.TransformBy(mt);
                                pt2 = pt2.TransformBy(mt);
                            }
                            // For a line the result does not depend on where it was picked: it is
                            // the start-to-end direction.
                            RVal = SMMath.LATR(SMPoints.Angle(pt1, pt2));

                        }
                        else if (type == "Polyline")
                        {
                            // The segment is located the same way as in InSide; a straight segment
                            // gives its chord direction and an arc segment the tangent at the
                            // nearest point.
                            Polyline pl1 = Sobj as Polyline;
                            double par1 = 0.0;
                            if (sTrans)
                            {
                                Polyline transPl1 = (Polyline)pl1.Clone();
                                transPl1.TransformBy(mt);
                                midPoint = transPl1.GetClosestPointTo(midPoint, false);
                                par1 = transPl1.GetParameterAtPoint(midPoint);
                                transPl1.Dispose();
                            }
                            else
                            {
                                midPoint = pl1.GetClosestPointTo(midPoint, false);
                                par1 = pl1.GetParameterAtPoint(midPoint);
                            }
                            double st1 = pl1.StartParam;
                            double ed1 = pl1.EndParam;
                            Point3d pt1 = pl1.GetPointAtParameter(SMMath.Fix(par1, 0));
                            Point3d pt2 = new Point3d();
                            // The nearest point is computed again from the same inputs; it is the
                            // point the arc case below measures from.
                            if (sTrans)
                            {
                                Polyline transPl1 = (Polyline)pl1.Clone();
                                transPl1.TransformBy(mt);
                                midPoint = transPl1.GetClosestPointTo(midPoint, false);
                                transPl1.Dispose();
                            }
                            else
                            {
                                midPoint = pl1.GetClosestPointTo(midPoint, false);
                            }
                            if (par1 < ed1)
                            {
                                pt2 = pl1.GetPointAtParameter(SMMath.Fix(par1, 0) + 1);
                            }
                            else
                            {
                                pt2 = pl1.GetPointAtParameter(st1);
                            }
                            
                            if (sTrans)
                            {
                                pt1 = pt1.TransformBy(mt);
                                pt2 = pt2.TransformBy(mt);
                            }
                            // The bulge of the segment starting at parameter n decides between
                            // chord direction and arc tangent.
                            double bulge = pl1.GetBulgeAt((int)SMMath.Fix(par1, 0));
                            if (bulge == 0)
                            {
                                RVal = SMMath.LATR(SMPoints.Angle(pt1, pt2));

                            }
                            else
                            {
                                SMMath.Bulge2Arc Val1 = SMMath.smBulge2Arc(pt1, pt2, bulge);
                                Point3d cp1 = Val1.radPnt;
                                // On an arc segment the tangent at the picked point is the angle
                                // from the arc centre to that point plus 90 degrees, the same rule
                                // as for Arc and Circle.
                                RVal = SMMath.LATR(SMPoints.Angle(cp1, midPoint) + Math.PI / 2.0);
                            }

                        }
                        else if (type == "Vertex2d")
                        {
                            Vertex2d Ver2 = Sobj as Vertex2d;
                            Point3d pt1 = Ver2.Position;
                            Point3d pt2 = new Point3d();
                            double bulge = Ver2.Bulge;
                            if (Ver2.VertexType == Vertex2dType.SimpleVertex)//一般點 非彎線
                            {
                                ObjectId pl2ID = Sobj.OwnerId;
                                DBObject upobj = tr.GetObject(pl2ID, OpenMode.ForRead, true);
                                string type2 = upobj.GetType().Name;
                                Polyline2d pl2 = tr.GetObject(pl2ID, OpenMode.ForRead, true) as Polyline2d;
                                double par1 = pl2.GetParameterAtPoint(pt1);
                                double st1 = pl2.StartParam;
                                double ed1 = pl2.EndParam;
                                // midPoint is moved onto the owning polyline here for the arc case
                                // below; the segment endpoints come from the vertex and the next
                                // parameter.
                                if (sTrans)
                                {
                                    Polyline2d transPl1 = (Polyline2d)pl2.Clone();
                                    transPl1.TransformBy(mt);
                                    midPoint = transPl1.GetClosestPointTo(midPoint, false);
                                    transPl1.Dispose();
                                }
                                else
                                {
                                    midPoint = pl2.GetClosestPointTo(midPoint, false);
                                }
                                if (par1 < ed1)
                                {
                                    pt2 = pl2.GetPointAtParameter(SMMath.Fix(par1, 0) + 1);
                                }
                                else
                                {
                                    pt2 = pl2.GetPointAtParameter(st1);
                                }
                                
                                if (sTrans)
                                {
                                    pt1 = pt1.TransformBy(mt);
                                    pt2 = pt2.TransformBy(mt);
                                }
                                if (bulge == 0)
                                {
                                    RVal = SMMath.LATR(SMPoints.Angle(pt1, pt2));

                                }
                                else
                                {
                                    SMMath.Bulge2Arc Val1 = SMMath.smBulge2Arc(pt1, pt2, bulge);
                                    Point3d cp1 = Val1.radPnt;
                                    RVal = SMMath.LATR(SMPoints.Angle(cp1, midPoint) + Math.PI / 2.0);
                                }
                            }
                            else
                            {
                                // Vertices other than simple ones are not analysed.
                                RVal = -1000;
                            }


                        }
                        else if (type == "PolylineVertex3d")
                        {
                            PolylineVertex3d Ver3 = Sobj as PolylineVertex3d;
                            Point3d pt1 = Ver3.Position;
                            Point3d pt2 = new Point3d();
                            // A simple 3D polyline vertex gives the direction of the straight
                            // segment to the next vertex; other vertex types keep the initial
                            // -1000.
                            if (Ver3.VertexType == Vertex3dType.SimpleVertex)//一般點 非彎線
                            {
                                ObjectId pl3ID = Sobj.OwnerId;
                                DBObject upobj = tr.GetObject(pl3ID, OpenMode.ForRead, true);
                                string type2 = upobj.GetType().Name;
                                Polyline3d pl3 = tr.GetObject(pl3ID, OpenMode.ForRead, true) as Polyline3d;
                                double par1 = pl3.GetParameterAtPoint(pt1);
                                double st1 = pl3.StartParam;
                                double ed1 = pl3.EndParam;
                                if (sTrans)
                                {
                                    Polyline3d transPl1 = (Polyline3d)pl3.Clone();
                                    transPl1.TransformBy(mt);
                                    midPoint = transPl1.GetClosestPointTo(midPoint, false);
                                    transPl1.Dispose();
                                }
                                else
                                {
                                    midPoint = pl3.GetClosestPointTo(midPoint, false);
                                }
                                if (par1 < ed1)
                                {
                                    pt2 = pl3.GetPointAtParameter(SMMath.Fix(par1, 0) + 1);
                                }
                                else
                                {
                                    pt2 = pl3.GetPointAtParameter(st1);
                                }
                                
                                if (sTrans)
                                {
                                    pt1 = pt1.TransformBy(mt);
                                    pt2 = pt2.TransformBy(mt);
                                }

                                RVal = SMMath.LATR(SMPoints.Angle(pt1, pt2));


                            }
                        }
                        else if (type == "Leader" || type == "Spline")
                        {
                            // For leaders and splines the direction comes from the first
                            // derivative at the nearest point, which is the tangent vector there;
                            // its XY part becomes a point whose angle from the origin is taken, so
                            // a derivative of (0, 2, 5) is treated as pointing along +Y.
                            Curve SCr3 = Sobj as Curve;
                            double par1 = 0.0;
                            double angle1 = 0.0;
                            Vector3d firVect1;
                            Point3d pnt1;
                            if (sTrans)
                            {
                                Curve transCr1 = (Curve)SCr3.Clone();//Curve
                                transCr1.TransformBy(mt);
                                midPoint = transCr1.GetClosestPointTo(midPoint, false);
                                par1 = transCr1.GetParameterAtPoint(midPoint);
                                // The derivative is taken on the transformed clone, so it is
                                // already in world space.
                                firVect1 = transCr1.GetFirstDerivative(par1);
                                transCr1.Dispose();
                                ObjectId insertId = (ObjectId)ids[0];
                                BlockReference inserRef = tr.GetObject(insertId, OpenMode.ForRead, true) as BlockReference;
                                angle1 = inserRef.Rotation;
                                pnt1 = new Point3d(firVect1.X, firVect1.Y, 0.0);
                                RVal = SMMath.LATR(SMPoints.Angle(new Point3d(0.0, 0.0, 0.0), pnt1));
                            }
                            else
                            {
                                midPoint = SCr3.GetClosestPointTo(midPoint, false);
                                par1 = SCr3.GetParameterAtPoint(midPoint);
                                firVect1 = SCr3.GetFirstDerivative(par1);
                                angle1 = 0.0;
                                pnt1 = new Point3d(firVect1.X, firVect1.Y, 0.0);
                                RVal = SMMath.LATR(SMPoints.Angle(new Point3d(0.0, 0.0, 0.0), pnt1));
                            }
                        }
                        else if (type == "Alignment" || type == "FeatureLine" || type == "ParcelSegment")
                        {
                            // Same three-sample test as InSide: a straight piece returns the chord
                            // direction, a curved one the tangent at midPoint from the fitted
                            // arc's centre.
                            Curve SCr1 = Sobj as Curve;
                            double par1 = 0;
                            if (sTrans)
                            {
                                Curve transCr1 = (Curve)SCr1.Clone();//Curve
                                transCr1.TransformBy(mt);
                                midPoint = transCr1.GetClosestPointTo(midPoint, false);
                                par1 = transCr1.GetParameterAtPoint(midPoint);
                                transCr1.Dispose();
                            }
                            else
                            {
                                midPoint = SCr1.GetClosestPointTo(midPoint, false);
                                par1 = SCr1.GetParameterAtPoint(midPoint);
                            }
                            double ed1 = Convert.ToInt16(SMMath.Fix(par1, 0));

                            Point3d pt1 = SCr1.GetPointAtParameter(ed1);
                            Point3d pt3 = SCr1.GetPointAtParameter(ed1 + 0.5);
                            Point3d pt2 = pt2 = SCr1.GetPointAtParameter(ed1 + 1); ;
                            pt1 = SMPoints.XYZ2XY(pt1);
                            pt3 = SMPoints.XYZ2XY(pt3);
                            pt2 = SMPoints.XYZ2XY(pt2);
                            if (sTrans)
                            {
                                pt1 = pt1.TransformBy(mt);
                                pt3 = pt3.TransformBy(mt);
                                pt2 = pt2.TransformBy(mt);
                            }
                            double anga = SMPoints.Angle(pt1, pt3);
                            double angb = SMPoints.Angle(pt3, pt2);
                            if (SMMath.smEqual(anga, angb, 0.0001))
                            {
                                RVal = SMMath.LATR(SMPoints.Angle(pt1, pt2));
                            }
                            else
                            {
                                SMMath.Arc3Pnts ArcVal = SMMath.smArc3Pnts(pt1, pt3, pt2);
                                Point3d cp1 = ArcVal.radPnt;
                                RVal = SMMath.LATR(SMPoints.Angle(cp1, midPoint) + Math.PI / 2.0);
                            }
                        }
                        else if (type == "SampleLine")
                        {
                            //取得內視點
                            midPoint = SMPoints.OSnap(midPoint, "NEAR");
                            // Sample lines are handled without their own geometry API: the pick is
                            // snapped with NEAR, a second point 0.1 units to the east is snapped
                            // the same way, and the direction between the two snapped points is
                            // returned.
                            Point3d pt2 = new Point3d();
                            pt2 = SMPoints.Polar(midPoint, 0.0, 0.1);
                            pt2 = SMPoints.OSnap(pt2, "NEAR");
                            // If the probe snapped back onto the pick in both X and Y, within
                            // 0.000001, it is retried 0.1 units to the north.
                            if (SMMath.smEqual (midPoint.X, pt2.X,0.000001) && SMMath.smEqual (midPoint.Y, pt2.Y,0.000001))
                            {
                                pt2 = SMPoints.Polar(midPoint, SMMath.DTR(90.0), 0.1);
                                pt2 = SMPoints.OSnap(pt2, "NEAR");
                            }
                            // Z is dropped before measuring so the angle is a plan direction.
                            midPoint = SMPoints.XYZ2XY(midPoint);
                            pt2 = SMPoints.XYZ2XY(pt2);
                            double ang1 = SMPoints.Angle(midPoint, pt2);
                            RVal = SMMath.LATR(ang1);
                        }
                        else if (type.Contains("Surface"))
                        {
                            //取得內視點
                            midPoint = SMPoints.OSnap(midPoint, "NEAR");
                            Point3d pt2 = new Point3d();
                            pt2 = SMPoints.Polar(midPoint, 0.0, 0.1);
                            pt2 = SMPoints.OSnap(pt2, "NEAR");
                            // Surfaces use the same snap-and-probe method, but here a match in X
                            // or Y alone triggers the northward retry.
                            if (SMMath.smEqual(midPoint.X, pt2.X, 0.000001) || SMMath.smEqual(midPoint.Y, pt2.Y, 0.000001))
                            {
                                pt2 = SMPoints.Polar(midPoint, SMMath.DTR(90.0), 0.1);
                                pt2 = SMPoints.OSnap(pt2, "NEAR");
                            }
                            midPoint = SMPoints.XYZ2XY(midPoint);
                            pt2 = SMPoints.XYZ2XY(pt2);
                            double ang1 = SMPoints.Angle(midPoint, pt2);
                            RVal = SMMath.LATR(ang1);
                        }
                        else if (type == "DBText")
                        {
                            DBText dbText2 = Sobj as DBText;
                            // Text rotation is taken as stored; when nested, the first container's
                            // Rotation is added, so text at the equivalent of 30 degrees in a
                            // block rotated 45 degrees gives 75 degrees before LATR.
                            double angle1 = dbText2.Rotation;
                            if (sTrans)
                            {
                                ObjectId insertId = (ObjectId)ids[0];
                                BlockReference inserRef = tr.GetObject(insertId, OpenMode.ForRead, true) as BlockReference;
                                double angle2 = inserRef.Rotation;
                                RVal = SMMath.LATR(angle1 + angle2);
                            }
                            else
                            {
                                RVal = SMMath.LATR(angle1);
                            }

                        }
                        else if (type == "MText")
                        {
                            MText mText2 = Sobj as MText;
                            // MText follows the same rule: its own rotation plus the first
                            // container's rotation when nested.
                            double angle1 = mText2.Rotation;
                            if (sTrans)
                            {
                                ObjectId insertId = (ObjectId)ids[0];
                                BlockReference inserRef = tr.GetObject(insertId, OpenMode.ForRead, true) as BlockReference;
                                double angle2 = inserRef.Rotation;
                                RVal = SMMath.LATR(angle1 + angle2);
                            }
                            else
                            {
                                RVal = SMMath.LATR(angle1);
                            }

                        }
                        else if (type == "AttributeReference")
                        {
                            AttributeReference attRef = Sobj as AttributeReference;
                            // Attribute references follow the same rule as DBText and MText.
                            double angle1 = attRef.Rotation;
                            if (sTrans)
                            {
                                ObjectId insertId = (ObjectId)ids[0];
                                BlockReference inserRef = tr.GetObject(insertId, OpenMode.ForRead, true) as BlockReference;
                                double angle2 = inserRef.Rotation;
                                RVal = SMMath.LATR(angle1 + angle2);
                            }
                            else
                            {
                                RVal = SMMath.LATR(angle1);
                            }
                        }
                        else if (type == "Solid")
                        {
                            // A Solid's corners are read by index and reordered 0, 1, 3, 2 into
                            // perimeter order, because the third and fourth corners of a Solid are
                            // stored crosswise.
                            Solid solid2 = Sobj as Solid;
                            Point3d pt1 = solid2.GetPointAt(0);
                            Point3d pt2 = solid2.GetPointAt(1);
                            Point3d pt3 = solid2.GetPointAt(2);
                            Point3d pt4 = solid2.GetPointAt(3);
                            // The corners are transformed first, so the polyline built from them
                            // and the resulting angle are in world space.
                            if (sTrans)
                            {
                                pt1 = pt1.TransformBy(mt);
                                pt2 = pt2.TransformBy(mt);
                                pt3 = pt3.TransformBy(mt);
                                pt4 = pt4.TransformBy(mt);
                            }
                            Point3dCollection p3C = new Point3dCollection();
                            p3C.Add(pt1);
                            p3C.Add(pt2);
                            p3C.Add(pt4);
                            p3C.Add(pt3);
                            try
                            {
                                // A temporary polyline is built from the four corners through
                                // SMLines.smPLine, opened for write, used to find the nearest
                                // point and its segment, and erased within this transaction.
                                ObjectId pid1 = SMLines.smPLine(p3C, 0.0, true);
                                Polyline pl1 = tr.GetObject(pid1, OpenMode.ForWrite, true) as Polyline;
                                midPoint = pl1.GetClosestPointTo(midPoint, false);
                                pl1.Erase();
                                double par1 = pl1.GetParameterAtPoint(midPoint);
                                double st1 = pl1.StartParam;
                                double ed1 = pl1.EndParam;
                                Point3d pn1 = pl1.GetPointAtParameter(SMMath.Fix(par1, 0));
                                Point3d pn2 = new Point3d();
                                // The segment containing the nearest point gives the chord
                                // direction; a point exactly at EndParam is paired with
                                // StartParam.
                                if (par1 < ed1)
                                {
                                    pn2 = pl1.GetPointAtParameter(SMMath.Fix(par1, 0) + 1);
                                }
                                else
                                {
                                    pn2 = pl1.GetPointAtParameter(st1);
                                }
                                RVal = SMMath.LATR(SMPoints.Angle(pn1, pn2));
                            }
                            catch
                            {
                                // Any failure while building or querying the temporary polyline
                                // returns -1000.
                                RVal = -1000;
                            }
                        }
                        else
                        {
                            // Any other type returns -1000.
                            RVal = -1000;
                        }
                    }
                    catch
                    {
                        RVal = -1000;
                    }
                    finally
                    {
                        // Commit keeps the Solid branch's erase of its temporary polyline; the
                        // other branches only read.
                        tr.Commit();
                    }
                }
            }
            else
            {
                RVal = -1000;
            }
            return RVal;
        }
        /// <summary>
        /// 檔案日期大小是否相等 ck 
        /// </summary>
        /// <param name="sFNm"></param>
        /// <param name="dFNm"></param>
        /// <returns></returns>
        public static bool IsDateEq(string sFNm, string dFNm)
        {
            // Returns true only when both files exist and their creation timestamps are exactly
            // equal; sizes and modification times are not compared, and a missing file on either
            // side gives false.
            bool rData = false;
            bool sCK = File.Exists(sFNm);
            bool dCK = File.Exists(dFNm);
            if (File.Exists(sFNm) && File.Exists(dFNm))
            {
                FileInfo iSF = new FileInfo(sFNm);
                DateTime siFile = iSF.CreationTime;

                FileInfo iDF = new FileInfo(dFNm);
                DateTime diFile = iDF.CreationTime;

                // DateTime.Equals compares the tick values, so timestamps that differ by any
                // fraction of a second count as different.
                if (DateTime.Equals(siFile, diFile)) rData = true;
                else rData = false;
            }
            return rData;
        }
        #endregion

        #region SE 標準
        /// <summary>
        /// 取得 ACAD FONT DATA SYSTEM FONT!
        /// </summary>
        /// <returns></returns>
        public static List<String> GetACADFonts()
        {
            // Collects the name of each font in AutoCAD's UI font list, in that list's order; the
            // image and TrueType flag are read per entry but only names are returned.
            List<String> dVal = new List<string>();
            String proStr;
            bool proTyp;
            foreach (Autodesk.AutoCAD.Windows.Data.UIFontInfo fInfo in Autodesk.AutoCAD.Windows.Data.UIFontInfo.GetFontInfoCollection())
            {
                System.Windows.Media.ImageSource proImg = fInfo.Image;
                proTyp = fInfo.IsTrueType;
                proStr = fInfo.Name;
                dVal.Add(proStr);
            }
            return dVal;
        }
        /// <summary>
        /// Holder pairing a font's preview image with its name; the constructor only stores both
        /// fields.
        /// </summary>
        public class ACADFont
        {
            public System.Windows.Media.ImageSource Image;
            public String Name;

            public ACADFont(System.Windows.Media.ImageSource cImage, String cName)
            {
                Image = cImage;
                Name = cName;
            }

        }
        #endregion
    }       
}
