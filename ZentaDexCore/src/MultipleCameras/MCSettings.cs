/*
 * Keeps the multiple-camera layout for one channel as two row collections: a working copy exposed
 * through Rows and a snapshot taken at load time. Load fills both from the same registry keys and
 * then creates the named mutex and event, so Save and Restore depend on Load having run first.
 * Save writes the working rows. Restore writes the snapshot back, overwriting anything saved since
 * Load. Both go through SaveSettings, which takes the shared mutex, deletes the channel's whole
 * key and rewrites every row numbered from 1. It then releases the mutex and signals the event.
 * Dispose releases both handles.
 */
using ATLVIGILLib;
using System;
using System.Collections.Generic;
using System.Threading;

namespace ZentaDex.Core.MultipleCameras;

// ----------------- Multiple Camera Settings ---------------- //
class MCSettings : IDisposable
{

    /// <summary>
    /// Rows are keyed "k1", "k2" and so on by row position; callers edit them through Rows.
    /// </summary>
    private Dictionary<string, MCRow> m_colRows = new Dictionary<string, MCRow>();
    /// <summary>
    /// A snapshot filled at the same time as m_colRows; only Restore ever writes it out.
    /// </summary>
    private Dictionary<string, MCRow> m_colRowsPrev = new Dictionary<string, MCRow>();
    private Mutex m_hSettingMutex;
    private EventWaitHandle m_hSettingEvent;

    public Dictionary<string, MCRow> Rows { get { return m_colRows; } }
    /// <summary>
    /// This channel number appears in every registry path and in the mutex and event names, so it
    /// must be set before Load.
    /// </summary>
    public int ChannelBasedOne { get; set; }

    public void Load()
    {
        LoadSettings(m_colRows);
        LoadSettings(m_colRowsPrev);
        LoadMutexAndEvent();
    }

    public void LoadMutexAndEvent()
    {
        // Calling this again, for example after ChannelBasedOne changes, disposes the old handles
        // before it creates handles under the new names.
        if (m_hSettingMutex != null)
        {
            m_hSettingMutex.Dispose();
        }
        // Named system objects, so every process that uses the same channel number shares this
        // lock and event. The event starts signalled and auto-resets; where named events are not
        // supported (off Windows) it is local to this process.
        m_hSettingMutex = new Mutex(false, $"MCSetting{ChannelBasedOne}Mutex");
        if (m_hSettingEvent != null)
        {
            m_hSettingEvent.Dispose();
        }
        m_hSettingEvent = OperatingSystem.IsWindows()
            ? new EventWaitHandle(true, EventResetMode.AutoReset, $"MCSetting{ChannelBasedOne}Event")
            : new EventWaitHandle(true, EventResetMode.AutoReset);
    }

    public void Save()
    {
        SaveSettings(m_colRows);
    }

    public void Restore()
    {
        SaveSettings(m_colRowsPrev);
    }

    /// <summary>
    /// Takes a 1-based row number; nRow 2 looks up "k2". Returns null when no such row was loaded.
    /// </summary>
    public Dictionary<string, MCCamera> Cameras(int nRow)
    {
        if(m_colRows.ContainsKey(MultipleCameras.MCKey(nRow)))
        {
            return m_colRows[MultipleCameras.MCKey(nRow)].Cameras;
        }
        return null;
    }

    private void LoadSettings(Dictionary<string, MCRow> col)
    {
        // Check number of rows
        int nRow = 1;
        string sKeyRow = MultipleCameras.MCRegKeyRow(ChannelBasedOne, nRow);
        col.Clear();
        // Rows are read from 1 upward until a row key is missing, the same walk MCRow uses for
        // cameras.
        while(ZentaDex.Core.Utils.RegistryUtil.KeyExists(Vigil.PInvoke.RegistryHive.CurrentUser, sKeyRow))
        {
            MCRow tmp = new MCRow();
            tmp.LoadSettings(ChannelBasedOne, nRow);
            string sKey = MultipleCameras.MCKey(nRow);
            if(!col.ContainsKey(sKey))
            {
                col[sKey] = tmp;
            }
            nRow++;
            sKeyRow = MultipleCameras.MCRegKeyRow(ChannelBasedOne, nRow);
        }
        // Guarantees at least one row. When the channel has no stored rows, the collection holds a
        // single default row under "k1" with height 240 and no cameras.
        if(col.Count == 0)
        {
            col["k1"] = new MCRow();
        }
    }

    private void SaveSettings(Dictionary<string, MCRow> col)
    {
        // If the mutex is not acquired within 5 seconds, nothing is written and the caller is not
        // told.
        if(GetWriteMutex())
        {
            // Deleting the channel key first drops rows and cameras that are no longer in col,
            // because the writes below cover only the current entries.
            ClearKey();
            int nRow = 1;
            foreach(MCRow row in col.Values)
            {
                row.SaveSettings(ChannelBasedOne, nRow);
                nRow++;
            }
            ReleaseWriteMutex();
        }
    }

    public void ClearKey()
    {
        ZentaDex.Core.Utils.RegistryUtil.DeleteKey(Vigil.PInvoke.RegistryHive.CurrentUser, MultipleCameras.MCRegKey(ChannelBasedOne));
    }

    public bool GetWriteMutex()
    {
        // Returns false after 5000 ms without the lock. After a true result, ReleaseWriteMutex
        // must be called on the same thread, because a mutex belongs to the thread that acquired
        // it.
        return m_hSettingMutex.WaitOne(5000);
    }
    public void ReleaseWriteMutex()
    {
        m_hSettingMutex.ReleaseMutex();
        // The auto-reset event releases one waiting thread, or stays set until a thread waits on
        // it.
        m_hSettingEvent.Set();
    }

    #region IDisposable implementation

    private bool disposedValue = false; // To detect redundant calls

    /// <summary>
    /// A second call returns at once. The handles are set to null after disposal.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if(disposedValue)
            return;

        if(disposing)
        {
            // Free managed objects
            if (m_hSettingMutex != null)
            {
                m_hSettingMutex.Dispose();
                m_hSettingMutex = null;
            }
            if (m_hSettingEvent != null)
            {
                m_hSettingEvent.Dispose();
                m_hSettingEvent = null;
            }
        }
        // no unmanaged resources

        disposedValue = true;
    }

    public void Dispose()
    {
        Dispose(true);
    }
    #endregion
}
