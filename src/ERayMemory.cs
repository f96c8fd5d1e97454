/*
 * Holds fixed memory-layout figures as private static fields, exposed read-only: memory size 8192,
 * 128 buffers, 16 overhead per frame, payload limit 254.
 */
namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
  internal static class ERayMemory
  {
    static int m_FlexRayMemorySize = 8192;
    static int m_BuffersCount = 128;
    static int m_FrameOverheadInMemory = 16;
    static uint m_MaxFramePayload = 254;
    public static int FlexRayMemorySize { get => m_FlexRayMemorySize; }
    public static int BuffersCount { get => m_BuffersCount; }
    public static int FrameOverheadInMemory { get => m_FrameOverheadInMemory; }
    public static uint MaxFramePayload { get => m_MaxFramePayload; }
  }
}
