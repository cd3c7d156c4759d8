/*
 * Wraps a compiled pixel shader as a WPF ShaderEffect so it can be set as an element's Effect.
 * Each dependency property is tied by PixelShaderConstantCallback to one shader constant register.
 * Changing a property from code, a binding or an animation re-uploads that register before the
 * next render. Input is the sampler the shader reads source pixels from. The constructor loads the
 * shader bytecode from an assembly resource and then pushes the starting values, because the
 * callbacks run only when a value changes.
 */
namespace FenreVo.Shader {
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Effects;
    
    
    public class CircleMask : ShaderEffect {
        
        /// <summary>
        /// The number given to PixelShaderConstantCallback is the shader constant register (0 here,
        /// up to 5 below) and must match the order the compiled shader declares; a Vector reaches
        /// the shader as two floats.
        /// </summary>
        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register("Position", typeof(System.Windows.Vector), typeof(CircleMask), new System.Windows.UIPropertyMetadata(new System.Windows.Vector(0D, 0D), PixelShaderConstantCallback(0)));
        
        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register("Size", typeof(System.Windows.Vector), typeof(CircleMask), new System.Windows.UIPropertyMetadata(new System.Windows.Vector(1D, 1D), PixelShaderConstantCallback(1)));
        
        /// <summary>
        /// A Color reaches the shader as four float channels; the default is opaque black.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(System.Windows.Media.Color), typeof(CircleMask), new System.Windows.UIPropertyMetadata(System.Windows.Media.Color.FromArgb(255, 0, 0, 0), PixelShaderConstantCallback(2)));
        
        /// <summary>
        /// Registered as float, so SetValue must be given a float; a boxed double fails the
        /// property's type check.
        /// </summary>
        public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register("Radius", typeof(float), typeof(CircleMask), new System.Windows.UIPropertyMetadata(100F, PixelShaderConstantCallback(3)));
        
        public static readonly DependencyProperty GlowColorProperty = DependencyProperty.Register("GlowColor", typeof(System.Windows.Media.Color), typeof(CircleMask), new System.Windows.UIPropertyMetadata(System.Windows.Media.Color.FromArgb(255, 0, 0, 0), PixelShaderConstantCallback(4)));
        
        public static readonly DependencyProperty GlowRadiusProperty = DependencyProperty.Register("GlowRadius", typeof(float), typeof(CircleMask), new System.Windows.UIPropertyMetadata(100F, PixelShaderConstantCallback(5)));
        
        /// <summary>
        /// Sampler register 0; when the effect is applied to an element, this defaults to the
        /// element's own rendered image.
        /// </summary>
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(CircleMask), 0);
        
        public System.Windows.Vector Position {
            get {
                return ((System.Windows.Vector)(this.GetValue(PositionProperty)));
            }
            set {
                this.SetValue(PositionProperty, value);
            }
        }
        
        public System.Windows.Vector Size {
            get {
                return ((System.Windows.Vector)(this.GetValue(SizeProperty)));
            }
            set {
                this.SetValue(SizeProperty, value);
            }
        }
        
        public System.Windows.Media.Color Color {
            get {
                return ((System.Windows.Media.Color)(this.GetValue(ColorProperty)));
            }
            set {
                this.SetValue(ColorProperty, value);
            }
        }
        
        public float Radius {
            get {
                return ((float)(this.GetValue(RadiusProperty)));
            }
            set {
                this.SetValue(RadiusProperty, value);
            }
        }
        
        public System.Windows.Media.Color GlowColor {
            get {
                return ((System.Windows.Media.Color)(this.GetValue(GlowColorProperty)));
            }
            set {
                this.SetValue(GlowColorProperty, value);
            }
        }
        
        public float GlowRadius {
            get {
                return ((float)(this.GetValue(GlowRadiusProperty)));
            }
            set {
                this.SetValue(GlowRadiusProperty, value);
            }
        }
        
        public System.Windows.Media.Brush Input {
            get {
                return ((System.Windows.Media.Brush)(this.GetValue(InputProperty)));
            }
            set {
                this.SetValue(InputProperty, value);
            }
        }
        
        public CircleMask() {
            PixelShader pixelShader = new PixelShader();
            // A relative pack URI into the named assembly; the .ps file must be built into that
            // assembly as a resource, or the shader cannot be loaded.
            pixelShader.UriSource = new System.Uri("/OBVIRIO Launcher;component/Shader/Compiled/CircleMask.ps", UriKind.Relative);
            this.PixelShader = pixelShader;
            // UpdateShaderValue copies each current value into its register; without these calls
            // the shader would start with unset constants until the first property change.
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(PositionProperty);
            this.UpdateShaderValue(SizeProperty);
            this.UpdateShaderValue(ColorProperty);
            this.UpdateShaderValue(RadiusProperty);
            this.UpdateShaderValue(GlowColorProperty);
            this.UpdateShaderValue(GlowRadiusProperty);
        }
    }
}
