namespace AILayer.AiEngine
{
    /// <summary>
    /// Kind of evaluation: one word, one sentence, one of several sentences ("|"-joined),
    /// a paragraph, a phoneme. PK rooms send (int)RecordType, so the order must not change.
    /// </summary>
    public enum RecordType { WORD, SENTENCE, LIMITED, PARAGRAPH, IPA }
}
