// Stand-in for EZ GUI's EZInputDelegate: the delegate a control calls with each pointer event.
public delegate void EZInputDelegate(ref POINTER_INFO ptr);
