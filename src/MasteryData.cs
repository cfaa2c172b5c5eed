using System;
using System.Collections.Generic;

//掌握度
[Serializable]
public class MasteryData
{
    //掌握度
    public int masterscore;
    //获得的金币
    public int gold;
    //总耗时
    public float totaltime;
    //获得勋章总数
    public int badgetotal;
    //单词量UI用
    public int wordtotal;
    //短文量UI用
    public int paragraphtotal;
    //测试量UI用
    public int examtotal;
    //元素列表
    public List<ElementData> elementlist = new List<ElementData>();
}
