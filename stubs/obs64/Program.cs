// Stand-in for OBS Studio (obs64.exe), a host program: runs until it is ended.
System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
