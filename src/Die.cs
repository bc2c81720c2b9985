/*
 * Builds a death chat message. Attack kills name killer and victim, and falls name only the
 * victim. Both texts go to JLang.Get, and unknown types get a fixed fallback.
 */
using UnityEngine;

public static class Die {
    public enum Type {OnAttacked, Fall};

    public static string GetChatMsg(Type _type, string _killed, string _killer = ""){
        switch (_type) {
            case Type.OnAttacked:
                string logEng = _killer + " punished " + _killed + ".";
                string logKr = _killer + "이 " + _killed + "을 처치했습니다.";
                return JLang.Get (logEng, logKr);
            case Type.Fall:
                logEng = _killed + " falled.";
                logKr = _killed + "가 낙사했습니다.";
                return JLang.Get (logEng, logKr);
            default:
                return "undefined death";
        }
    }
}
