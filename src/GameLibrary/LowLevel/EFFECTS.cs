/*
 * Timed visual effects that act on a CLASS_GPH: a blink that toggles the graph's m_gphEftGphOn
 * flag, and a color blink that swaps its m_gphRGBA between two colors. Each effect is built on a
 * graph and configured through its constructor or a Set method. It is then switched on with Start
 * and advanced by calling Process with the number of elapsed frames; Process does nothing until
 * Start has been called. GetClone copies an effect's timers, colors, type and on state onto a new
 * instance bound to another graph. A duration of -1 makes a blink loop until Stop.
 */
using System;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using GameLibrary.LowLevel;

namespace GameLibrary.LowLevel
{
	public abstract class CLASS_EFFECT : IDisposable
	{
		protected EFFECT_TYPE m_type;
		protected CLASS_GPH m_graph;
		protected bool m_effectOn;

		public EFFECT_TYPE Type { get { return m_type; } }
		public CLASS_GPH Graph
		{
			get { return m_graph; }
			set { m_graph = value; }
		}
		public bool EffectOn { get { return m_effectOn; } }

		/// <summary>
		/// New effects start switched off; each subclass sets m_type in its own constructor.
		/// </summary>
		public CLASS_EFFECT(CLASS_GPH _graph)
		{
			m_graph = _graph;
			m_effectOn = false;
		}
			
		public virtual void Dispose()
		{
			m_graph = null;
		}

		//Clone
		protected virtual void Clone(CLASS_EFFECT _effect, CLASS_GPH _graph)
		{
			// Subclass overrides copy their own fields first and then call this for the shared
			// type and on state; the graph comes from the caller, not from the source effect.
			m_type = _effect.m_type;
			m_graph = _graph;
			m_effectOn = _effect.m_effectOn;
		}

		/// <summary>
		/// Implementations create a fresh instance for _graph and hand the source to Clone, so the
		/// copy keeps the current timer phase and on state.
		/// </summary>
		public abstract CLASS_EFFECT GetClone(CLASS_GPH _graph);
	   
		public virtual void Start()
		{
			m_effectOn = true;
		}

		public virtual void Reset()
		{
		}

		public virtual void Stop()
		{
			m_effectOn = false;
		}

		/// <summary>
		/// Advances the effect by _nbFrames elapsed frames and writes the result onto m_graph.
		/// </summary>
		public abstract void Process(float _nbFrames);
	}

	//---------------------------------------------------------------------

	public class CLASS_EFT_BLINK : CLASS_EFFECT
	{
		/// <summary>
		/// Frames counted since SetBlink or Reset; with a duration of -1 it is kept below on + off,
		/// otherwise it grows until it passes m_blinkTimerMax.
		/// </summary>
		int m_blinkTimer;
		int m_blinkTimerOn;
		int m_blinkTimerOff;
		/// <summary>
		/// Total length in frames; -1 means endless.
		/// </summary>
		int m_blinkTimerMax;

		public CLASS_EFT_BLINK(CLASS_GPH _graph)
			: base(_graph)
		{
			m_type = EFFECT_TYPE.BLINK;
			m_blinkTimer = 0;
			m_blinkTimerOn = 0;
			m_blinkTimerOff = 0;
			m_blinkTimerMax = 0;
		}

		public CLASS_EFT_BLINK(CLASS_GPH _graph, int _timerBlink, int _duree)
			: this(_graph)
		{
			SetBlink(_timerBlink, _duree);
		}

		public CLASS_EFT_BLINK(CLASS_GPH _graph, int _timerOn, int _timerOff, int _duree)
			: this(_graph)
		{
			SetBlink(_timerOn, _timerOff, _duree);
		}

		public override CLASS_EFFECT GetClone(CLASS_GPH _graph)
		{
			CLASS_EFT_BLINK v_object = new CLASS_EFT_BLINK(_graph);
			v_object.Clone(this, _graph);
			return v_object;
		}

		//Clone
		protected override void Clone(CLASS_EFFECT _effect, CLASS_GPH _graph)
		{
			// The cast throws InvalidCastException if the source is a different effect type.
			CLASS_EFT_BLINK v_effect = (CLASS_EFT_BLINK)_effect;
			m_blinkTimer = v_effect.m_blinkTimer;
			m_blinkTimerOn = v_effect.m_blinkTimerOn;
			m_blinkTimerOff = v_effect.m_blinkTimerOff;
			m_blinkTimerMax = v_effect.m_blinkTimerMax;

			base.Clone(_effect, _graph);
		}

		public void SetBlink(int _timerBlink, int _duree)
		{
			m_blinkTimer = 0;
			m_blinkTimerOn = _timerBlink;
			m_blinkTimerOff = _timerBlink;
			m_blinkTimerMax = _duree;
		}

		public void SetBlink(int _timerOn, int _timerOff, int _duree)
		{
			m_blinkTimer = 0;
			m_blinkTimerOn = _timerOn;
			m_blinkTimerOff = _timerOff;
			m_blinkTimerMax = _duree;
		}

		/// <summary>
		/// Shows the graph and restarts the cycle without touching m_effectOn, so a running blink
		/// restarts from its visible phase.
		/// </summary>
		public override void Reset()
		{
			m_graph.m_gphEftGphOn = true;
			m_blinkTimer = 0;
		}

		public override void Process(float _nbFrames)
		{
			if (m_effectOn)
			{
				int blinkTimer;

				// on + off must be positive, or the modulo below divides by zero.
				int forOverflow = m_blinkTimerOn + m_blinkTimerOff;
				// Fractional frames are truncated, so a step of 0.5 adds nothing.
				m_blinkTimer += (int)_nbFrames;
				// Only endless mode wraps, which keeps the counter bounded; one subtraction can
				// still leave it at or above the period after a large step, which the modulo below
				// absorbs.
				if (m_blinkTimerMax == -1 && m_blinkTimer >= forOverflow)
					m_blinkTimer -= forOverflow;

				// Example: on 5, off 3: counter 0-4 shows the graph, 5-7 hides it, 8 shows it
				// again.
				blinkTimer = m_blinkTimer % (m_blinkTimerOn + m_blinkTimerOff);
				if (blinkTimer < m_blinkTimerOn)
					m_graph.m_gphEftGphOn = true;
				else
					m_graph.m_gphEftGphOn = false;
				// Example: with duration 30 the effect ends on the first call where the counter
				// reaches 31, leaving the graph visible.
				if (m_blinkTimerMax > -1.0f && m_blinkTimer > m_blinkTimerMax)
				{
					m_graph.m_gphEftGphOn = true;
					m_effectOn = false;
				}
			}
		}
	}

	//---------------------------------------------------------------------

	public class CLASS_EFT_BLINK_COLOR : CLASS_EFFECT
	{
		int m_blinkColorTimer;
		int m_blinkColorTimerOn;
		int m_blinkColorTimerOff;
		int m_blinkColorTimerMax;
		Color m_blinkColorColorOn;
		Color m_blinkColorColorOff;

		public CLASS_EFT_BLINK_COLOR(CLASS_GPH _graph)
			: base(_graph)
		{
			m_type = EFFECT_TYPE.BLINK_COLOR;
			m_blinkColorTimer = 0;
			m_blinkColorTimerOn = 0;
			m_blinkColorTimerOff = 0;
			m_blinkColorTimerMax = 0;
			m_blinkColorColorOn = Color.White;
			m_blinkColorColorOff = Color.White;
		}

		public CLASS_EFT_BLINK_COLOR(CLASS_GPH _graph, int _timerBlink, int _duree, Color _colorOn, Color _colorOff)
			: this(_graph)
		{
			SetBlinkColor(_timerBlink, _duree, _colorOn, _colorOff);
		}

		public CLASS_EFT_BLINK_COLOR(CLASS_GPH _graph, int _timerOn, int _timerOff, int _duree, Color _colorOn, Color _colorOff)
			: this(_graph)
		{
			SetBlinkColor(_timerOn, _timerOff, _duree, _colorOn, _colorOff);
		}

		public override CLASS_EFFECT GetClone(CLASS_GPH _graph)
		{
			CLASS_EFT_BLINK_COLOR v_object = new CLASS_EFT_BLINK_COLOR(_graph);

			v_object.Clone(this, _graph);

			return v_object;
		}

		//Clone
		protected override void Clone(CLASS_EFFECT _effect, CLASS_GPH _graph)
		{
			CLASS_EFT_BLINK_COLOR v_effect = (CLASS_EFT_BLINK_COLOR)_effect;
			m_blinkColorTimer = v_effect.m_blinkColorTimer;
			m_blinkColorTimerOn = v_effect.m_blinkColorTimerOn;
			m_blinkColorTimerOff = v_effect.m_blinkColorTimerOff;
			m_blinkColorTimerMax = v_effect.m_blinkColorTimerMax;
			m_blinkColorColorOn = v_effect.m_blinkColorColorOn;
			m_blinkColorColorOff = v_effect.m_blinkColorColorOff;
			base.Clone(_effect, _graph);
		}

		public void SetBlinkColor(int _timerBlink, int _duree, Color _colorOn, Color _colorOff)
		{
			m_blinkColorTimer = 0;
			m_blinkColorTimerOn = _timerBlink;
			m_blinkColorTimerOff = _timerBlink;
			m_blinkColorTimerMax = _duree;
			m_blinkColorColorOn = _colorOn;
			m_blinkColorColorOff = _colorOff;
		}

		public void SetBlinkColor(int _timerOn, int _timerOff, int _duree, Color _colorOn, Color _colorOff)
		{
			m_blinkColorTimer = 0;
			m_blinkColorTimerOn = _timerOn;
			m_blinkColorTimerOff = _timerOff;
			m_blinkColorTimerMax = _duree;
			m_blinkColorColorOn = _colorOn;
			m_blinkColorColorOff = _colorOff;
		}

		/// <summary>
		/// Restores the visibility flag and restarts the timer; m_gphRGBA keeps its current color
		/// until the next Process.
		/// </summary>
		public override void Reset()
		{
			m_graph.m_gphEftGphOn = true;
			m_blinkColorTimer = 0;
		}

		public override void Process(float _nbFrames)
		{
			if (m_effectOn)
			{
				int blinkTimer;

				// Same timing as CLASS_EFT_BLINK, but the phase picks a color instead of
				// visibility.
				int forOverflow = m_blinkColorTimerOn + m_blinkColorTimerOff;
				m_blinkColorTimer += (int)_nbFrames;
				if (m_blinkColorTimerMax == -1 && m_blinkColorTimer >= forOverflow)
					m_blinkColorTimer -= forOverflow;

				blinkTimer = m_blinkColorTimer % (m_blinkColorTimerOn + m_blinkColorTimerOff);
				if (blinkTimer < m_blinkColorTimerOn)
					m_graph.m_gphRGBA = m_blinkColorColorOn;
				else
					m_graph.m_gphRGBA = m_blinkColorColorOff;
				// On finishing, the graph is left in the on color.
				if (m_blinkColorTimerMax > -1.0f && m_blinkColorTimer > m_blinkColorTimerMax)
				{
					m_graph.m_gphRGBA = m_blinkColorColorOn;
					m_effectOn = false;
				}
			}
		}
	}
}
