/*
 * Signature for handlers that receive the sender and a BarRenderBase bar.
 */
using Music.MusicXml.GdiRender.Rendering;

namespace Music.Staff;

public delegate void UpdateBarRhythmicEventHandler(object sender, BarRenderBase bar);
