/*
 * Holds a report's title, calibration records and tag records behind plain get and set methods;
 * all three stay null until set, and lists are kept by reference, so edits through a returned list
 * show here.
 */
using System.Collections.Generic;

public sealed class ReportModel
{
    private string mTitle;
    private List<CalibrationRecord> mEntries;
    private List<Record> mTags;
    public string GetTitle()
    {
        return mTitle;
    }

    public void SetTitle(string value)
    {
        mTitle = value;
    }

    public List<CalibrationRecord> GetEntries()
    {
        return mEntries;
    }

    public void SetEntries(List<CalibrationRecord> value)
    {
        mEntries = value;
    }

    public List<Record> GetTags()
    {
        return mTags;
    }

    public void SetTags(List<Record> value)
    {
        mTags = value;
    }
}
