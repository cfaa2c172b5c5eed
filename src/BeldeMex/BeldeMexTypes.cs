// Own enums of the homeland (BeldeMex) files.
namespace BeldeMex
{
    /// <summary>
    /// Word-question type; the value is the server's type id (learn_mode "1_2_5", qType) and type
    /// button i stands for value i + 1. Values follow the default list order; SpokenWord is last.
    /// </summary>
    public enum QuestionType { ChiToEng = 1, EngToChi = 2, ListenSpell = 3, ListenWriteWord = 4, QuestionBank = 5, SpokenWord = 6 }

    /// <summary>Catalogue kind: the outer key of CatalogData, equal to the catalogue's Type field.</summary>
    public enum Catalog { Base = 0, AreaNeutral = 1, AreaLord = 2, Flag = 3, Component = 4, Selection = 5 }
}
