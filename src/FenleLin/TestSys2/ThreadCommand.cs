/*
 * Callback delegates for passing a string out and for signalling that a thread has finished.
 */
namespace FenleLin.TestSys2
{
    public delegate void DelegateAddString(string s);

    public delegate void DelegateThreadFinished();
}
