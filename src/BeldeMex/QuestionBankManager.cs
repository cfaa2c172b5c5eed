/*
 * Declares a UnitySingle manager that adds nothing to its base class; Awake only calls the base.
 */
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using static Singleton;

namespace BeldeMex
{
    /// <summary>
    /// 题库管理
    /// </summary>
    public class QuestionBankManager : UnitySingle<QuestionBankManager>
    {
        protected override void Awake()
        {
            base.Awake();
        }
    }
}
