/*
 * Attribute whose constructor accepts a Type argument but stores none of it.
 */
using System;

public sealed class MonoPInvokeCallback1Attribute : Attribute
{
    // 関数の型を指定するコンストラクタ
    public MonoPInvokeCallback1Attribute(Type type)
    {
    }
}
