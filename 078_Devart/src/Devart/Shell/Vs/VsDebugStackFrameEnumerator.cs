/*
 * Enumerates a program's call stack for the Visual Studio debugger as FRAMEINFO records. The
 * constructor takes a snapshot of program.CallStack, wrapping each IStackFrame entry in a
 * VsDebugStackFrame and skipping the others. Next fills records from the currentFrame position,
 * and Skip and Reset move that position. Clone builds a new snapshot from the program's current
 * call stack, starting at frame 0. Dispose disposes the wrappers that are disposable.
 */
using Microsoft.VisualStudio.Debugger.Interop;
using System.Collections;
using Devart.Shell.Utils;

namespace Devart.Shell.Vs
{
  public class VsDebugStackFrameEnumerator : IEnumDebugFrameInfo2, System.IDisposable
  {
		VsDebugEngine debugEngine;
		IDebugProgram program;

		int currentFrame;
		ArrayList frames;
		uint fields;
		uint radix;

		public VsDebugStackFrameEnumerator(IDebugProgram program,
			uint fields,
			uint radix,
			VsDebugEngine de)
		{
			debugEngine = de;

			this.program = program;
			this.fields = fields;
			this.radix = radix;

			frames = new ArrayList();
			// The snapshot is taken once; later changes to the call stack show up only in a clone.
			for (int i = 0; i < program.CallStack.Count; i++)
			{
        if (program.CallStack[i] is IStackFrame)
          frames.Add(new VsDebugStackFrame((IStackFrame)program.CallStack[i], debugEngine));
			}
		}

		public int Clone(out IEnumDebugFrameInfo2 ppEnum)
		{
			ppEnum = new VsDebugStackFrameEnumerator(program, fields, radix, debugEngine);
			return 0;
		}

		public int GetCount(out uint pcelt)
		{
			pcelt = (uint)frames.Count;
			return 0;
		}

		/// <summary>
		/// Stops at celt items or at the end of rgelt, whichever comes first. Each record gets the
		/// same three valid fields: function name, the engine's name as language, and the frame.
		/// S_FALSE reports fewer than celt fetched.
		/// </summary>
		public int Next(uint celt, FRAMEINFO[] rgelt, ref uint pceltFetched)
		{
			if (currentFrame >= frames.Count)
				return DebugDefinitions.E_FAIL;

			pceltFetched = 0;

			uint i;
			for (i = 0; i < celt; i++)
			{
				if ((rgelt.Length <= i) || currentFrame >= frames.Count)
					break;

				rgelt[i].m_dwValidFields = (uint)(enum_FRAMEINFO_FLAGS.FIF_FUNCNAME | enum_FRAMEINFO_FLAGS.FIF_LANGUAGE |
					enum_FRAMEINFO_FLAGS.FIF_FRAME);
        rgelt[i].m_bstrLanguage = program.DebugEngine.Name;
        rgelt[i].m_bstrFuncName = ((VsDebugStackFrame)frames[currentFrame]).StackFrame.Name;
				rgelt[i].m_fHasDebugInfo = 1;
				rgelt[i].m_pFrame = ((VsDebugStackFrame)frames[currentFrame]);

				currentFrame++;
			}

			pceltFetched = i;

			if (pceltFetched != celt)
				return DebugDefinitions.S_FALSE;

			return DebugDefinitions.S_OK;
		}

		public int Reset()
		{
			currentFrame = 0;
			return 0;
		}

		/// <summary>
		/// currentFrame can move past Count; any later Next or Skip then returns E_FAIL until
		/// Reset.
		/// </summary>
		public int Skip(uint celt)
		{
			if (currentFrame >= frames.Count)
				return DebugDefinitions.E_FAIL;

			currentFrame += (int)celt;

			if (currentFrame >= frames.Count)
				return DebugDefinitions.S_FALSE;

			return DebugDefinitions.S_OK;
		}

    public void Dispose()
    {
      debugEngine = null;
      program = null;
      if (frames != null)
      {
        for (int i = 0; i < frames.Count; i++)
        {
          System.IDisposable disposable = frames[i] as System.IDisposable;
          if (disposable != null)
            disposable.Dispose();
        }
        frames.Clear();
        frames = null;
      }
    }
  }
}
