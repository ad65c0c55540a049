/*
 * Applies a finite impulse response filter to a stream of values, so each output is the sum of
 * coefficient i times the input from i steps earlier. Inputs and outputs sit in circular buffers
 * that share one index. A value is written at that index, Calculate computes the output there and
 * then advances the index, and Calculate(double) bundles these three steps.
 */
namespace LinearLeastLquares
{
	public class PointsFilter
	{
		public PointsFilter(double[] pCoefficients)
		{
			// A null array gives a single coefficient of 1, so every output equals its input.
			if (pCoefficients == null)
			{
				mCoefficients = new double[1];
				mCurrentXValues = new double[1];
				mCurrentYValues = new double[1];

				mCoefficients[0] = 1;
				mCurrentXValues[0] = 0;
				mCurrentYValues[0] = 0;


			}
			else
			{
				mSize = pCoefficients.Length;
				mCoefficients = new double[mSize];
				mCurrentXValues = new double[mSize];
				mCurrentYValues = new double[mSize];
			
				for (int i = 0; i < mSize;i++)
				{
					mCoefficients[i] = pCoefficients[i];
					mCurrentXValues[i] = 0;
					mCurrentYValues[i] = 0;
				}
			}
		}
		
		public double getLastCalculated()
		{
			// Calculate has already advanced the index, so the latest output is one slot back.
			// Adding mSize keeps the index non-negative before the modulo.
			return mCurrentYValues[(mCurrentIndex - 1 + mSize) % mSize ];
		}

		public void setLastValue(double pValue)
		{
			mCurrentXValues[mCurrentIndex] = pValue;
			
			return;
		}

		public double getLastValue()
		{
			return mCurrentXValues[mCurrentIndex];
			
		}
		
		public void Calculate()
		{
			double result = 0;
			
			for (int i = 0; i < mSize; i++)
			{
				// Example with coefficients {0.5, 0.5}: feeding 2 yields 1 because the other slot
				// is still 0, then feeding 4 yields 0.5×4 + 0.5×2 = 3.
				result +=  mCoefficients[i] * mCurrentXValues[(mCurrentIndex - i + mSize) % mSize];
			}
			mCurrentYValues[mCurrentIndex] = result;
			mCurrentIndex = (mCurrentIndex + 1) % mSize;
		}

		public double Calculate(double pNewValue)
		{
			setLastValue(pNewValue);
			Calculate();
			return getLastCalculated();
		}

		private double[] mCoefficients;
		private double[] mCurrentXValues;
		private double[] mCurrentYValues;

		private int mCurrentIndex = 0;
		private int mSize = 1;


	}
}
