namespace ChivoxMedia
{
    /// <summary>
    /// 录音参数对象
    /// </summary>
    public class RecordParam
    {
        /// <summary>
        /// 音频声道数
        /// </summary>
        /// <returns>1 | 2</returns>
        public int Channel = 1;

        /// <summary>
        /// 音频样本精度
        /// </summary>
        /// <returns>2 | 4</returns>
        public int SampleBytes = 2;

        /// <summary>
        /// 音频采样率
        /// </summary>
        /// <returns>16000 | .. etc</returns>
        public int SampleRate = 16000;

        /// <summary>
        /// 录音时长
        /// </summary>
        public int Duration;
        /// <summary>
        /// 录音存储文件
        /// </summary>
        public string SaveFile;
    };
}
