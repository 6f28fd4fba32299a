/*
 * Recycles instances of a reference type through a stack: New pops a recalled object or constructs
 * a fresh one, and Recall resets an object and pushes it back.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class MyPool<T> where T : class, new()
{
    private Stack<T> m_objectStack;
    private Action<T> m_InitAction;
    private Action<T> m_RecallAction;
    private int initialBufferSize;

    public MyPool(int _initialBufferSize, Action<T> _initAction, Action<T> _recallAction)
    {
        m_InitAction = _initAction;
        m_RecallAction = _recallAction;
        initialBufferSize = _initialBufferSize;
        m_objectStack = new Stack<T>(initialBufferSize);
    }

    public T New()
    {
        if (m_objectStack.Count > 0)
        {
            return m_objectStack.Pop();
        }
        T classObj = new T();
        // The init action runs only on freshly built objects, never on ones reused from the stack.
        if (m_InitAction != null)
        {
            m_InitAction(classObj);
        }
        return classObj;
    }

    public void Recall(T obj)
    {
        // Nothing checks for duplicates, so recalling one object twice lets New hand it out twice.
        m_RecallAction(obj);
        m_objectStack.Push(obj);
    }
}
