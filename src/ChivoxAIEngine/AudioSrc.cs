/*
 * Two audio input kinds share the AudioSrc base: OuterFeed adds nothing, while InnerRecorder
 * carries a RecordParam with default values.
 */
namespace ChivoxAIEngine
{
    public class AudioSrc
    {
        /// <summary>
        /// 外部音频输入
        /// </summary>
        public class OuterFeed : AudioSrc
        {
        }

        /// <summary>
        /// 内部音频输入
        /// </summary>
        public class InnerRecorder : AudioSrc
        {
            public ChivoxMedia.RecordParam recordParam = new ChivoxMedia.RecordParam();
        }
    }
}
